/*
 * Defines the marker strings of a printer command file format and checksums that file's text, and
 * holds upgrade settings parsed from text. Most markers join the MARKER_ZPDDATA prefix to a
 * suffix, so static field order matters. ByteBufferToZap formats each byte and appends it to a
 * start string. CalcTextfileCksum adds up the line bytes after the first line. UpgradeDataInfo
 * starts with neutral defaults, and each Set method cleans its input with two Replace calls before
 * parsing it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using TelveBex.Models.ToolsItems;
using System.Windows.Forms;
using TelveBex.Tools;
using PrinterUpgrade;
namespace TelveBex
{
    public class ZPDFormat
    {
        public static string MARKER_GENERIC = ConsoleManager.DecodeTextObject(1145125927, null, 4);
        
        /// <summary>
        /// Static fields initialize in textual order, so this prefix and ZPDCURRENTVERSIONPROTO
        /// must stay above the fields that read them; moved below, those fields would see null.
        /// </summary>
        public static string MARKER_ZPDDATA = ConsoleManager.DecodeTextObject(1145125921, null, 6);
        public static string MARKER_EMPTYLINE = ConsoleManager.DecodeText(1057311295, 6, null);
        public static string ZPDCURRENTVERSIONPROTO = ConsoleManager.DecodeTextObject(1145125919, null, 5);
        public static string MARKER_SIGN = MARKER_ZPDDATA + UiHelpers.DecodeString(null, 1, 1108682102);
        public static string MARKER_ZPDVERSIONPROTO = ZPDCURRENTVERSIONPROTO;
        public static string MARKER_STARTHEADER = MARKER_ZPDDATA + UiHelpers.DecodeString(null, 1, 1108687661);
        public static string MARKER_ENDHEADER = MARKER_ZPDDATA + UiHelpers.DecodeString(null, 0, 1108687569);
        public static string MARKER_DEVGSI = MARKER_ZPDDATA + UiHelpers.DecodeString(null, 5, 1108687571);
        public static string MARKER_CKSUM = MARKER_ZPDDATA + UiHelpers.DecodeString(null, 6, 1108687565);
        public static string MARKER_OPWAITPSANSWER = MARKER_ZPDDATA + UiHelpers.DecodeString(null, 7, 1108687600);
        public static string MARKER_OPRESETDEV = MARKER_ZPDDATA + UiHelpers.DecodeString(null, 8, 1108687587);
        public static string MARKER_OPSLEEPMSEC = MARKER_ZPDDATA + UiHelpers.DecodeString(null, 7, 1108687516);
        public static string MARKER_ENDZPD = MARKER_ZPDDATA + UiHelpers.DecodeString(null, 0, 1108687503);

        /// <summary>
        /// Formats each byte with the format string from DecodeNameString and appends it to the
        /// start string. An empty buffer returns only the start string, and a null buffer throws on
        /// Length.
        /// </summary>
        public static string ByteBufferToZap(byte[] bBuffer)
        {
            string strZap = ConsoleManager.DecodeText(1057311294, 7, null);
            for (int i = 0; i < bBuffer.Length; i++)
                strZap = strZap + ConsoleManager.FormatMessage<string, object>(SetDateTimeTag.DecodeNameString(4, 782116512, null, typeof(BitSourceType.PrinterTypeMarker)), bBuffer[i], 'Ϧ', 'ϑ');
            return strZap;
        }
        /// <summary>
        /// Starts at index 1, so the first line is never summed. Example: ["hdr", "AB"] gives 65 +
        /// 66 = 131. An empty or one-line list returns 0.
        /// </summary>
        public static Int16 CalcTextfileCksum(List<string> lstTextFile)
        {
            Int32 iCRC = 0;
            for (int i = 1; i < lstTextFile.Count; i++)
            {
                // Encoding.Default is the system ANSI code page on .NET Framework, so non-ASCII
                // characters add that code page's byte values.
                byte[] bLine = Encoding.Default.GetBytes(lstTextFile[i]);
                for (int j = 0; j < bLine.Length; j++)
                {
                    // Bytes 10 and 13 are skipped, so the same text sums the same with LF or CRLF
                    // endings.
                    if (bLine[j] == 10)
                        continue;
                    if (bLine[j] == 13)
                        continue;
                    iCRC += (int)bLine[j];
                }
            }
            // In an unchecked context the cast keeps the low 16 bits, so a sum of 40000 returns
            // 40000 - 65536 = -25536.
            return (Int16)iCRC;
        }
    }	// class ZPDFormat
}	// namespace TelveBex

namespace PrinterUpgrade
{
    /// <summary>
    /// These are static readonly fields, not const, so callers read them at run time rather than
    /// copying the values in.
    /// </summary>
    internal sealed class FeatureFlags
    {
        public static readonly bool FlagOne = true;
        public static readonly bool FlagTwo = false;
        public static readonly bool FlagThree = true;
        public static readonly bool FlagFour = false;
        public static readonly bool FlagFive = true;
        public static readonly bool FlagSix = true;
        public static readonly bool FlagSeven = true;
        public static readonly bool FlagEight = false;
        public static readonly bool FlagNine = false;
        public static readonly bool FlagTen = true;
        public static readonly bool FlagEleven = true;
        public static readonly bool FlagTwelve = false;
        public static readonly bool FlagThirteen = true;
        public static readonly bool FlagFourteen = true;
        public static readonly bool FlagFifteen = true;
        public static readonly bool FlagSixteen = false;
        public static readonly bool FlagSeventeen = false;
        public static readonly bool FlagEighteen = false;
        public static readonly bool FlagNineteen = true;
        public static readonly bool FlagTwenty = true;
    }
}


namespace TelveBex.Models.UpgradeItems
{
	public class UpgradeDataInfo
	{
		private Upgrade.UpgradePrinter.UPGRADEMODE upgradeMode;
		private string upgradeConfigurationSettings;
		private int deviceFamily;
		private int deviceMode;
		private int deviceCustomization;

		public Upgrade.UpgradePrinter.UPGRADEMODE UpgradeMode
		{
            get
            {
                return upgradeMode;
            }
			set
			{
				upgradeMode = value;
			}
		}

		public string UpgradeConfigurationSettings
		{
            get
            {
                return upgradeConfigurationSettings;
            }
			set
			{
				upgradeConfigurationSettings = value;
			}
		}

        public int DeviceFamily
        {
            get
            {
                return deviceFamily;
            }
            set
            {
                deviceFamily = value;
            }
        }

		public int DeviceMode
		{
			get
			{
				return deviceMode;
			}
			set
			{
				deviceMode = value;
			}
		}

		public int DeviceCustomization
		{
			get
			{
				return deviceCustomization;
			}
			set
			{
				deviceCustomization = value;
			}
		}

		/// <summary>
		/// UPGRADEMODE.NONE is the value SetUpgradeMode tests to report failure, so it must stay
		/// the default here.
		/// </summary>
		public UpgradeDataInfo()
		{
			UpgradeMode = Upgrade.UpgradePrinter.UPGRADEMODE.NONE;
			UpgradeConfigurationSettings = ConsoleManager.DecodeText(1057311292, 5, null);
			DeviceFamily = 0;
			DeviceMode = 0;
			DeviceCustomization = 0;
		}

		/// <summary>
		/// Needs exactly three ';'-separated fields, and "1;2" returns false. A null string throws
		/// at Replace, before the try. A field that fails to parse returns false, but fields parsed
		/// before it keep their new values.
		/// </summary>
		public bool SetUpgradeDeviceIDs(string strUpgradeDeviceIDs)
		{
			string[] array;
            strUpgradeDeviceIDs = strUpgradeDeviceIDs.Replace(ConsoleManager.DecodeTextWide(689607136, 1, 7), ConsoleManager.DecodeText(1057311294, 7, strUpgradeDeviceIDs));
            strUpgradeDeviceIDs = strUpgradeDeviceIDs.Replace(ConsoleManager.DecodeTextWide(689607477, 5, 7), ConsoleManager.DecodeText(1057311292, 5, null));
			array = UiHelpers.SplitText<string>(strUpgradeDeviceIDs, new char[] { ';' }, 'ȼ', 605);
			if (array.Length != 3)
				return false;
			try
			{
				DeviceFamily = App.ParseInt(array[0], 1002, 977);
				DeviceMode = App.ParseInt(array[1], 277, 302);
				// int.Parse throws FormatException or OverflowException, and the catch turns
				// either into false.
				DeviceCustomization = int.Parse(array[2]);
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Always returns true. After the two Replace calls, one exact text is swapped for another
		/// before it is stored. A null argument throws.
		/// </summary>
		public bool SetUpgradeConfigurationSettings(string strUpgradeConfigurationSettings)
		{
            strUpgradeConfigurationSettings = strUpgradeConfigurationSettings.Replace(ConsoleManager.DecodeTextWide(689607137, 0, 13), ConsoleManager.DecodeText(1057311292, 5, null));
            strUpgradeConfigurationSettings = strUpgradeConfigurationSettings.Replace(ConsoleManager.DecodeTextWide(689607477, 5, 5), ConsoleManager.DecodeText(1057311290, 3, null));
			if (BlackmarkAutosetTag.AreStringsEqual<string, string>(strUpgradeConfigurationSettings, ConsoleManager.DecodeText(1057310962, 3, null), 861, 867))
				strUpgradeConfigurationSettings = ConsoleManager.DecodeText(1057311293, 4, null);
			UpgradeConfigurationSettings = strUpgradeConfigurationSettings;
			return true;
		}

		/// <summary>
		/// Compares the cleaned, upper-cased text with the upper-cased name of each UPGRADEMODE
		/// value and keeps the first match. When nothing matches, UpgradeMode keeps its earlier
		/// value, and that value decides the result.
		/// </summary>
		public bool SetUpgradeMode(string strUType)
		{
			Upgrade.UpgradePrinter.UPGRADEMODE mode;
			string text;
			strUType = strUType.Replace(ConsoleManager.DecodeTextWide(689607143, 6, 0), ConsoleManager.DecodeText(1057311292, 5, strUType));
			strUType = strUType.Replace(ConsoleManager.DecodeTextWide(689607479, 7, 13), ConsoleManager.DecodeText(1057311292, 5, strUType));
			strUType = ConsoleManager.ToUpperString<string>(strUType, 269, 311);
            foreach (Upgrade.UpgradePrinter.UPGRADEMODE current in UiHelpers.GetEnumValues<Type>(typeof(Upgrade.UpgradePrinter.UPGRADEMODE), 'Ŵ', 372))
            {
                mode = current;
                text = ConsoleManager.ToUpperString<string>(App.ObjectToString<object>(mode, 894, '͵'), 508, 454);
                if (BlackmarkAutosetTag.AreStringsEqual<string, string>(strUType, text, 931, 925))
                {
                    UpgradeMode = mode;
                    break;
                }
            }
			// Input that matches NONE, such as "none", is found by the loop and still returns
			// false.
			if (UpgradeMode == Upgrade.UpgradePrinter.UPGRADEMODE.NONE)
				return false;
			return true;
		}
	}
}
