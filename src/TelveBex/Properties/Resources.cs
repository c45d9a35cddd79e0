/*
 * Stands in for text resources that are not in the source: the resource class that files from
 * other versions of the program read their texts from. This version hides its text behind decoder
 * calls whose tables are not here, so every member yields an empty string. UpgradeResources is
 * only named as a typeof argument of a text decoder.
 */
namespace TelveBex.Properties
{
    /// <summary>
    /// An internal static class, so it cannot be instantiated and has only static members. It
    /// declares no static constructor, so the runtime may initialize all its fields at any point
    /// before the first field read. Code outside the assembly cannot see it.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Every field here is static readonly and set only by its initializer, so after type
        /// initialization no code in this class can reassign it. Callers can read the fields from
        /// any thread without locking. Changing a text means changing its initializer.
        /// </summary>
        internal static readonly string BlackmarkLoadingFile = string.Empty;
        internal static readonly string BlackmarkReadTemplate = string.Empty;
        internal static readonly string BlackmarkReadingFile = string.Empty;
        internal static readonly string BlackmarkScanDistancesHeader = string.Empty;
        internal static readonly string Error = string.Empty;
        internal static readonly string File = string.Empty;
        /// <summary>
        /// Code refers to these fields by name, so the gaps in the numbering (002, 004, 012, 025)
        /// have no effect on lookup. A new number can be added without renumbering the others.
        /// </summary>
        internal static readonly string MainWindow_LangStr002 = string.Empty;
        internal static readonly string MainWindow_LangStr004 = string.Empty;
        internal static readonly string MainWindow_LangStr012 = string.Empty;
        internal static readonly string MainWindow_LangStr025 = string.Empty;
        /// <summary>
        /// The fields from here down to PrinterCommReadAFontsStarting share the
        /// PrinterCommReadAFonts prefix, and each is a separate field. Several come in sets, such
        /// as Error, NoResponse and NoResponse2, or Invalid…Type, and a caller picks one by naming
        /// it directly.
        /// </summary>
        internal static readonly string PrinterCommReadAFontsBegin = string.Empty;
        internal static readonly string PrinterCommReadAFontsCleanPrinterDataBuffer = string.Empty;
        internal static readonly string PrinterCommReadAFontsFinished = string.Empty;
        internal static readonly string PrinterCommReadAFontsGetAdvancedFontSoftFontIDError = string.Empty;
        internal static readonly string PrinterCommReadAFontsGetAdvancedFontSoftFontIDNoResponse = string.Empty;
        internal static readonly string PrinterCommReadAFontsGetAdvancedFontSoftFontIDNoResponse2 = string.Empty;
        internal static readonly string PrinterCommReadAFontsGetAdvancedFontTTFFilenameError = string.Empty;
        internal static readonly string PrinterCommReadAFontsGetAdvancedFontTTFFilenameNoResponse = string.Empty;
        internal static readonly string PrinterCommReadAFontsGetAdvancedFontTTFFilenameNoResponse2 = string.Empty;
        internal static readonly string PrinterCommReadAFontsGetAdvancedFontTTFIDError = string.Empty;
        internal static readonly string PrinterCommReadAFontsGetAdvancedFontTTFIDNoResponse = string.Empty;
        internal static readonly string PrinterCommReadAFontsGetAdvancedFontTTFIDNoResponse2 = string.Empty;
        internal static readonly string PrinterCommReadAFontsGetAdvancedFontsSupportedError = string.Empty;
        internal static readonly string PrinterCommReadAFontsGetAdvancedFontsSupportedNoResponse = string.Empty;
        internal static readonly string PrinterCommReadAFontsGetProtocolVersionError = string.Empty;
        internal static readonly string PrinterCommReadAFontsGetProtocolVersionNoResponse = string.Empty;
        internal static readonly string PrinterCommReadAFontsGetSoftFontIdOrderingError = string.Empty;
        internal static readonly string PrinterCommReadAFontsGetSoftFontIdOrderingNoResponse = string.Empty;
        internal static readonly string PrinterCommReadAFontsGetTtfFileNameOrderingError = string.Empty;
        internal static readonly string PrinterCommReadAFontsGetTtfFileNameOrderingNoResponse = string.Empty;
        internal static readonly string PrinterCommReadAFontsGetTtfIdOrderingError = string.Empty;
        internal static readonly string PrinterCommReadAFontsGetTtfIdOrderingNoResponse = string.Empty;
        internal static readonly string PrinterCommReadAFontsHandshakeFailed = string.Empty;
        internal static readonly string PrinterCommReadAFontsInvalidAdvancedFontSoftFontIDType = string.Empty;
        internal static readonly string PrinterCommReadAFontsInvalidAdvancedFontTTFFilenameType = string.Empty;
        internal static readonly string PrinterCommReadAFontsInvalidAdvancedFontTTFIDType = string.Empty;
        internal static readonly string PrinterCommReadAFontsInvalidAdvancedFontsSupportedType = string.Empty;
        internal static readonly string PrinterCommReadAFontsInvalidProtocolDataAvailableType = string.Empty;
        internal static readonly string PrinterCommReadAFontsInvalidProtocolVersionType = string.Empty;
        internal static readonly string PrinterCommReadAFontsInvalidSoftFontIdOrderingType = string.Empty;
        internal static readonly string PrinterCommReadAFontsInvalidTtfFileNameOrderingType = string.Empty;
        internal static readonly string PrinterCommReadAFontsInvalidTtfIdOrderingType = string.Empty;
        internal static readonly string PrinterCommReadAFontsNotAvailable = string.Empty;
        internal static readonly string PrinterCommReadAFontsOpeningCommunicationPortFailed = string.Empty;
        internal static readonly string PrinterCommReadAFontsReadGetAdvancedFontSoftFontID = string.Empty;
        internal static readonly string PrinterCommReadAFontsReadGetAdvancedFontTTFFilenameLength = string.Empty;
        internal static readonly string PrinterCommReadAFontsReadGetAdvancedFontTTFID = string.Empty;
        internal static readonly string PrinterCommReadAFontsReadGetAdvancedFontsSoftFontIDOrdering = string.Empty;
        internal static readonly string PrinterCommReadAFontsReadGetAdvancedFontsSupported = string.Empty;
        internal static readonly string PrinterCommReadAFontsReadGetAdvancedFontsTTFFilenameOrdering = string.Empty;
        internal static readonly string PrinterCommReadAFontsReadGetAdvancedFontsTTFIDOrdering = string.Empty;
        internal static readonly string PrinterCommReadAFontsReadProtocolDataAvailable = string.Empty;
        internal static readonly string PrinterCommReadAFontsResetPerformed = string.Empty;
        internal static readonly string PrinterCommReadAFontsStarting = string.Empty;
        internal static readonly string PrinterNotAvailable = string.Empty;
        internal static readonly string UIWinModelObj_txt_InfoWinText_inputDlgOut_Cfn_TXT = string.Empty;
        internal static readonly string UIWinSizeFont_LangStr01 = string.Empty;
    }

    /// <summary>
    /// An empty class with no fields or methods. It gets only the compiler's default public
    /// constructor, so any instance carries no state of its own.
    /// </summary>
    internal class UpgradeResources
    {
    }
}
