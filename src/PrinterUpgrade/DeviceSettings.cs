/*
 * Two mutable holders that only store values: one groups a device's text fields, an on/off flag
 * and three pointer-sized values, and the other records one operation's result and can overwrite
 * itself from another. Every property reads and writes its backing field directly, so no setter
 * checks its value and nulls pass through unchanged.
 */
using System;

namespace PrinterUpgrade
{
    /// <summary>
    /// Until a caller assigns them, the strings are null, IsEnabled is false and the three IntPtr
    /// values are IntPtr.Zero.
    /// </summary>
    internal sealed class DeviceSettings
    {
        private string title;

        private string code;

        private string description;

        private bool isEnabled;

        private string label;

        private string owner;

        private string remark;

        private string path;

        private IntPtr handle;

        private IntPtr parentHandle;

        /// <summary>
        /// Held as IntPtr, so its width follows the process: 4 bytes in a 32-bit process and 8 in a
        /// 64-bit one.
        /// </summary>
        private IntPtr length;

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string Code
        {
            get { return code; }
            set { code = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        public string Label
        {
            get { return label; }
            set { label = value; }
        }

        public string Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        public string Remark
        {
            get { return remark; }
            set { remark = value; }
        }

        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        public IntPtr Handle
        {
            get { return handle; }
            set { handle = value; }
        }

        public IntPtr ParentHandle
        {
            get { return parentHandle; }
            set { parentHandle = value; }
        }

        public IntPtr Length
        {
            get { return length; }
            set { length = value; }
        }
    }

    internal sealed class StatusSnapshot
    {
        private string message;

        private bool succeeded;

        private string detail;

        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        public bool Succeeded
        {
            get { return succeeded; }
            set { succeeded = value; }
        }

        public string Detail
        {
            get { return detail; }
            set { detail = value; }
        }

        /// <summary>
        /// A new snapshot reports failure with no detail, so a caller must set Succeeded to true on
        /// success.
        /// </summary>
        public StatusSnapshot()
        {
            Message = TelveBex.Tools.ConsoleManager.DecodeText(1057311289, 0, null);
            Succeeded = false;
            Detail = null;
        }

        /// <summary>
        /// Overwrites all three fields from other, which must not be null or the first read throws
        /// NullReferenceException. Both snapshots then share the same string references, which is
        /// harmless because strings are immutable.
        /// </summary>
        public void CopyFrom(StatusSnapshot other)
        {
            Message = other.Message;
            Succeeded = other.Succeeded;
            Detail = other.Detail;
        }
    }
}
