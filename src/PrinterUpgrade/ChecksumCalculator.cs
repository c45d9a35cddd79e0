/*
 * Reduces a licence code text to a two-digit checksum and lists the licence error codes with their
 * descriptions. ComputeChecksum brings the text to exactly 64 characters and then sums its encoded
 * bytes. The static constructor first runs the resolver hook and then fills the shared label and
 * size fields. These fields are writable statics, so any code in the assembly can change them
 * after that.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;


namespace PrinterUpgrade{
    internal sealed class ChecksumCalculator
    {
        internal static string LabelPrefix;
        internal static string LabelSuffix;
        internal static int CodeWidth;
        internal static int BufferSize;
        internal static int RetryCount;
        internal static int StepCount;
        internal static int ComputeChecksum(string text)
        {
            int sum = 0;
            // When this check returns true, the text is summed as if it were empty, which gives
            // the checksum of pure padding.
            if (TelveBex.App.IsValidDirectoryOrEmpty<string>(text, 659, 'ʘ'))
            {
                text = string.Empty;
            }
            // Texts over 64 characters keep only their first 64. Shorter ones are left-padded with
            // '0' below, so every input becomes 64 characters. As a result, "12" and "0012" give
            // the same checksum.
            if (text.Length > 64)
            {
                text = text.Remove(64);
            }
            byte[] bytes = TelveBex.App.ResolveEncoding(923, 971).GetBytes(text.PadLeft(64, '0'));
            // The 64-character cap bounds the byte count, so the int sum stays far below overflow.
            for (int index = 0; index < bytes.Length; index++)
            {
                sum += bytes[index];
            }
            // The result is always 0 to 99. If the encoding writes '0' as the single byte 48, an
            // empty text sums to 64*48 = 3072 and returns 72.
            return sum % 100;
        }
        static ChecksumCalculator()
        {
            TelveBex.Models.ToolsItems.SetDateTimeTag.InitializeResolverHook();
            LabelPrefix = TelveBex.App.DecryptString(1, '<', 8, 1812915764);
            LabelSuffix = TelveBex.App.DecryptString(5, '\u008F', 15, 1812915796);
            CodeWidth = 4;
            BufferSize = 32;
            RetryCount = 2;
            StepCount = 6;
        }
        /// <summary>
        /// Apart from 0, the codes fall into the groups 7001–7002, 8000–8015, 8998–8999 and
        /// 9996–9998, and they are not declared in numeric order. Members 0 and 8999 both carry "No
        /// Error", and several descriptions are empty, so a description alone cannot identify a
        /// code.
        /// </summary>
        public enum LicenseError : int
        {
            [Description("No Error")]
            NoError = 0,
            [Description("")]
            Failure8000 = 8000,
            [Description("web request result empty")]
            WebResponseEmpty = 8001,
            [Description("license UUID is null or empty")]
            LicenseUuidNull = 8002,
            [Description("license UUID length not valid")]
            LicenseUuidLength = 8003,
            [Description("checksum error")]
            ChecksumError = 8004,
            [Description("")]
            Error8005 = 8005,
            [Description("")]
            Error8006 = 8006,
            [Description("")]
            Error8007 = 8007,
            [Description("")]
            Error8008 = 8008,
            [Description("")]
            Error8009 = 8009,
            [Description("")]
            Error8010 = 8010,
            [Description("")]
            Error8011 = 8011,
            [Description("")]
            Error8012 = 8012,
            [Description("")]
            Error8013 = 8013,
            [Description("")]
            Error8014 = 8014,
            [Description("")]
            Error8015 = 8015,
            [Description("Opearion not authorized (LL)")]
            NotAuthorizedLl = 8998,
            [Description("No Error")]
            NoError8999 = 8999,
            [Description("connection to Server error")]
            ServerConnectionError = 7001,
            [Description("license code error")]
            LicenseCodeError = 7002,
            [Description("License Expired")]
            LicenseExpired = 9996,
            [Description("Data null or Empty")]
            DataEmpty = 9997,
            [Description("Opearion not authorized")]
            NotAuthorized = 9998,
        }
    }
}
