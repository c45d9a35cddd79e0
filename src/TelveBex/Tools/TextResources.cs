/*
 * Stands in for text resources that are not in the source. Files from other versions of the
 * program read their texts from these classes; this version hides its text behind decoder calls
 * whose tables are not here, so every member yields an empty string (hidden text, not in the
 * source), and the bitmap helper elsewhere yields null.
 */
namespace TelveBex
{
    /// <summary>
    /// The fields are static readonly rather than const, so callers read them through this class at
    /// run time instead of having each value copied into their own code when they are built.
    /// </summary>
    internal static class GlobalStrings
    {
        /// <summary>
        /// Members are listed in ordinal order of their names, so STR_ID_10_NO_RENESAS comes after
        /// STR_ID_109; the order has no effect, because every field is read by name.
        /// </summary>
        internal static readonly string STR_ID_103_BAD_RESP = string.Empty;
        internal static readonly string STR_ID_105_REWRITE = string.Empty;
        internal static readonly string STR_ID_106_MOD_ANSW_ERR = string.Empty;
        internal static readonly string STR_ID_107_ANSW_MODULE_NOT_CREATED = string.Empty;
        internal static readonly string STR_ID_109_PRINTER_RELEASE_EQUAL = string.Empty;
        internal static readonly string STR_ID_10_NO_RENESAS = string.Empty;
        internal static readonly string STR_ID_110_BT_WRITE_TIMEOUT = string.Empty;
        internal static readonly string STR_ID_110_PRINTER_RELEASE_HIGHER = string.Empty;
        internal static readonly string STR_ID_112_TX_ERROR = string.Empty;
        internal static readonly string STR_ID_118_NO_RESPONSE = string.Empty;
        internal static readonly string STR_ID_119_ERR_BAD_CHECKSUM = string.Empty;
        internal static readonly string STR_ID_11_BOS64 = string.Empty;
        internal static readonly string STR_ID_120_WRONG_SEQUENCE = string.Empty;
        internal static readonly string STR_ID_121_BAD_STATUS = string.Empty;
        internal static readonly string STR_ID_122_RECV_ANSW = string.Empty;
        internal static readonly string STR_ID_12_BOS32 = string.Empty;
        internal static readonly string STR_ID_130_DRIVER_RENESAS_EXE = string.Empty;
        internal static readonly string STR_ID_131_RENESAS_INSTALL_RESULT = string.Empty;
        internal static readonly string STR_ID_136_MOD_WRITE_TIMEOUT = string.Empty;
        internal static readonly string STR_ID_137_SEND_MODULE_TIMEOUT = string.Empty;
        internal static readonly string STR_ID_138_ANSW_MODULE = string.Empty;
        internal static readonly string STR_ID_139_RFID_WRITE_TIMEOUT = string.Empty;
        internal static readonly string STR_ID_13_SCZ_RENESAS = string.Empty;
        internal static readonly string STR_ID_148_REQUEST_CURR_CONFIG = string.Empty;
        internal static readonly string STR_ID_14_RENESAS_INSTALL_ERROR = string.Empty;
        internal static readonly string STR_ID_157_BLACK_MARK_SENSOR_STATUS = string.Empty;
        internal static readonly string STR_ID_15_RENESAS_INSTALL_OK = string.Empty;
        internal static readonly string STR_ID_160_ALREADY_INSTALLED = string.Empty;
        internal static readonly string STR_ID_161_ERROR_REC_TIMEOUT = string.Empty;
        internal static readonly string STR_ID_166_RECV_CMD_ANSW = string.Empty;
        internal static readonly string STR_ID_16_NO_ST = string.Empty;
        internal static readonly string STR_ID_174_ERROR_UNKNOW_VAL = string.Empty;
        internal static readonly string STR_ID_17_ST_EXE = string.Empty;
        internal static readonly string STR_ID_18_SCZ_ST = string.Empty;
        internal static readonly string STR_ID_19_ST_INSTALL_RESULT = string.Empty;
        internal static readonly string STR_ID_20_ST_INSTALL_ERROR = string.Empty;
        internal static readonly string STR_ID_21_ST_INSTALL_OK = string.Empty;
        internal static readonly string STR_ID_6_AUTORUN_FOLDER_R7FW2 = string.Empty;
        internal static readonly string STR_SPACED_AUTORUN_FOLDER_R7FW2 = string.Empty;
    }

    /// <summary>
    /// Like the other holder classes in this namespace, this keeps its values in static readonly
    /// fields, so the constant-versus-field point above applies here too.
    /// </summary>
    internal static class CommonResource
    {
        internal static readonly string Cmdoutput = string.Empty;
        internal static readonly string Cmdrunning = string.Empty;
        internal static readonly string Error = string.Empty;
        internal static readonly string Installing = string.Empty;
        internal static readonly string InstallingModule = string.Empty;
        internal static readonly string ReceivedMessage = string.Empty;
        internal static readonly string Startinginstaller = string.Empty;
        internal static readonly string Upgradecancelled = string.Empty;
        internal static readonly string Upgradeerror = string.Empty;
        internal static readonly string Upgradeneeded = string.Empty;
    }

    internal static class StringsResources
    {
        internal static readonly string CaptionHeaderLine = string.Empty;
        internal static readonly string ExportItemSeparator = string.Empty;
        internal static readonly string ExportSections = string.Empty;
        internal static readonly string ImgSizeFormat = string.Empty;
        internal static readonly string TxtExportEmptyExceptionValue = string.Empty;
        internal static readonly string TxtExportExceptionValue = string.Empty;
        internal static readonly string TxtExportFinish = string.Empty;
        internal static readonly string TxtExportHiddenValue = string.Empty;
        internal static readonly string TxtExportLogoId = string.Empty;
        internal static readonly string TxtExportPreparePrinter = string.Empty;
        internal static readonly string TxtExportStatisticsEmptyExceptionValue = string.Empty;
        internal static readonly string TxtTitlePrintHeadData = string.Empty;
        internal static readonly string TxtTitlePrinterInfo = string.Empty;
        internal static readonly string TxtTitlePrinterSetup = string.Empty;
        internal static readonly string TxtTitleSetupHeader = string.Empty;
        internal static readonly string TxtTitleSetupItems = string.Empty;
        internal static readonly string retMemoryRam = string.Empty;
        internal static readonly string txtMemoryFlash = string.Empty;
    }

    internal static class TabResources
    {
        internal static readonly string Print_Fonts = string.Empty;
        internal static readonly string Print_Params = string.Empty;
        internal static readonly string Print_PrinterInfoDevice = string.Empty;
        internal static readonly string Print_PrinterInfoHead = string.Empty;
        internal static readonly string Print_PrinterInfoSetupInfos = string.Empty;
        internal static readonly string Print_PrinterLogo = string.Empty;
        internal static readonly string Print_Setup = string.Empty;
        internal static readonly string Print_SetupItems = string.Empty;
    }

    internal static class LanguageResources
    {
        internal static readonly string sending_data = string.Empty;
        internal static readonly string writing_printer_memory = string.Empty;
    }

    internal static class DT
    {
        /// <summary>
        /// The key is never read, so every key, null included, gets the same result and no lookup
        /// can fail.
        /// </summary>
        internal static string GetValue(string key)
        {
            return string.Empty; // hidden text, not in the source
        }
    }

    internal static class LocalizationTools
    {
        internal static readonly string Tag_CommonInitialize = string.Empty;
        internal static readonly string Tag_CommonLoadFonts = string.Empty;
        internal static readonly string Tag_ConnectingPrinter = string.Empty;
        internal static readonly string Window_PrinterStatusWindow_Caption = string.Empty;
        internal static readonly string Window_PrinterStatusWindow_ConfirmClosing = string.Empty;

        /// <summary>
        /// As in DT.GetValue, the key is not read, so a null or unknown key returns the same value
        /// as a known one.
        /// </summary>
        internal static string GetString(string key)
        {
            return string.Empty; // hidden text, not in the source
        }
    }

    internal static class CommonResManager
    {
        /// <summary>
        /// The key is ignored here too, so this returns the same value for any key, null included.
        /// </summary>
        internal static string GetResWPFString(string key)
        {
            return string.Empty; // hidden text, not in the source
        }
    }

    internal static class Rsc
    {
        /// <summary>
        /// Being nested, these fields are reached as Rsc.Rs followed by the field name.
        /// </summary>
        internal static class Rs
        {
            internal static readonly string StartUpgrade_Common_2 = string.Empty;
            internal static readonly string StartUpgrade_Common_3 = string.Empty;
            internal static readonly string StartUpgrade_Neos_1 = string.Empty;
            internal static readonly string StartUpgrade_Neos_2 = string.Empty;
            internal static readonly string StartUpgrade_Neos_3 = string.Empty;
            internal static readonly string StartUpgrade_Neos_5 = string.Empty;
        }
    }

    internal static class EnumHelper
    {
        /// <summary>
        /// The value is never read and T has no constraint, so any type is accepted, enum or not,
        /// and a null value gives the same result.
        /// </summary>
        internal static string GetEnumText<T>(T value)
        {
            return string.Empty; // hidden text, not in the source
        }
    }

    /// <summary>
    /// Its only member, EmptyString, takes the default underlying value 0, so
    /// default(NullEnumTypeString) is EmptyString.
    /// </summary>
    internal enum NullEnumTypeString
    {
        EmptyString
    }
}
