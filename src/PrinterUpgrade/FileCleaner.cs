/*
 * Holds the printer tool's static read-only settings and a routine that deletes stale files from
 * one folder. The names and path templates are filled by decoding helpers when the class is first
 * used, and the rest are fixed numbers, some of which alias others. DeleteOldFiles works alone and
 * shares no state with the fields.
 */
namespace PrinterUpgrade
{
    using TelveBex.Models.ToolsItems;
    using TelveBex.Windows;
    using System;
    using System.IO;
    using static UsbDeviceChange.UsbDeviceChangeWpf;
    using XamlGeneratedNamespace;

    internal static class FileCleaner
    {
        public static readonly string ResourceNamePrimary = SetDateTimeTag.DecodeNameString(6, 782115148, null, typeof(ResetWaiter));
        public static readonly string ResourceNameSecondary = SetDateTimeTag.DecodeNameString(7, 782120974, null, typeof(SelLicenseFromList));
        public static readonly byte DisabledFlag = 0;
        public static readonly byte EnabledFlag = 1;
        public static readonly byte RetryCount = 2;
        public static readonly int PollIntervalMs = 500;
        public static readonly string LogFileName = GeneratedInternalTypeHelper.DecodeString(0, 1734062114, null);
        public static readonly int BufferSize = 32;
        public static readonly int NotFoundCode = -2;
        public static readonly byte IdleState = 0;
        public static readonly byte ActiveState = 1;
        public static readonly byte BusyState = 2;
        public static readonly byte WaitingState = 3;
        public static readonly byte DoneState = 4;
        public static readonly byte FailedState = 5;
        public static readonly byte CanceledState = 6;
        /// <summary>
        /// The aliases reuse the base state values. InitialState and PausedState are both 2, and
        /// SavedState follows StoppedState to CanceledState, which is 6. Equal bytes therefore
        /// cannot tell these states apart.
        /// </summary>
        public static readonly byte DefaultState = IdleState;
        public static readonly byte InitialState = BusyState;
        public static readonly byte RunningState = ActiveState;
        public static readonly byte PausedState = BusyState;
        public static readonly byte CompletedState = DoneState;
        public static readonly byte QueuedState = WaitingState;
        public static readonly byte ErrorState = FailedState;
        public static readonly byte StoppedState = CanceledState;
        public static readonly byte ResetState = IdleState;
        public static readonly byte SavedState = StoppedState;
        // The severities that the files from other versions name: errors always pass a non-zero
        // threshold, warnings at the default one, information from the next level up.
        public static readonly byte Error = ActiveState;
        public static readonly byte Warning = BusyState;
        public static readonly byte Information2 = WaitingState;
        public static readonly string FirstPathTemplate = SetDateTimeTag.DecodeString(null, 0, 40855261, null);
        public static readonly string SecondPathTemplate = SetDateTimeTag.DecodeString(null, 7, 40855268, null);
        public static readonly string ThirdPathTemplate = SetDateTimeTag.DecodeString(null, 4, 40855281, null);
        public static readonly int ProbeOne = 1;
        public static readonly int ProbeZero = 0;

        public static void DeleteOldFiles(string b)
        {
            DirectoryInfo c = new DirectoryInfo(b);
            // Only files directly inside the folder are listed, not those in subfolders. A missing
            // folder throws here, and an empty one leaves the loop with nothing to do.
            FileInfo[] f = c.GetFiles("*.*");
            DateTime n;

            for (int m = 0; m < f.Length; m++)
            {
                FileInfo e = f[m];
                DateTime by = e.LastWriteTime;
                // The cutoff is rebuilt for every file, with NotFoundCode (-2) passed to AddTime
                // as its amount.
                n = SetDateTimeTag.GetTimestamp('6', 71);
                // The comparison is strict, so a file last written exactly at the cutoff is kept.
                bool ch = by < SetDateTimeTag.AddTime(ref n, NotFoundCode, 46, '\0');

                if (ch)
                    e.Delete();
            }
        }
    }
}
