/*
 * The Windows calls that the logger and the USB device watch make: the executable's path and the
 * device-change notifications.
 */
namespace PrinterUpgrade
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    internal static class Win32
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        internal static extern uint GetModuleFileName(IntPtr hModule, StringBuilder lpFilename, int nSize);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr notificationFilter, int flags);

        [DllImport("user32.dll", SetLastError = true)]
        internal static extern bool UnregisterDeviceNotification(IntPtr handle);

        internal sealed class OSVersionInfo
        {
        }
    }
}
