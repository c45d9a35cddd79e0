/*
 * Holds the fixed values that the rest of the program reads directly: protocol field-type codes
 * and versions, serial baud rates, command-name strings, framing and character bytes, print layout
 * numbers, transfer pacing and wait limits, settings flags, file-format strings, window sizes,
 * black-mark distances, a device id filter, a field-type enum and WPF colours. It has no methods
 * and no changing state. The const members are copied into each caller when that caller is
 * compiled. The static readonly members are assigned once, when the class is first used, and
 * several strings come from calls rather than literals.
 */
using System;
using System.Windows.Media;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;

namespace TelveBex
{
    /// <summary>
    /// Static field initializers run once, in the order they are written, before the first use of
    /// any static readonly member. A field that reads another field, such as FILE_CURRENT_VERSION,
    /// must therefore stay below the field it reads.
    /// </summary>
    public static class GenericConst
    {
        //protocol versions supported by us
        public const byte PROT_TYPE_NOINIT = 0;
        /// <summary>
        /// These codes run from 1 to 5 after the zero "not initialised" value. Because they are
        /// const, code that compares against them holds copies of the numbers, and changing one
        /// means rebuilding that code as well.
        /// </summary>
        public const byte PROT_TYPE_LIST = 1;
        public const byte PROT_TYPE_NUMERIC = 2;
        public const byte PROT_TYPE_DATETIME = 3;
        public const byte PROT_TYPE_STRING = 4;
        public const byte PROT_TYPE_CHECKBOXES = 5;

        /// <summary>
        /// PROT_CURRENT_VERSION is a const alias of PROT_VERSION_100, so it always equals the only
        /// entry of the supported-versions table below.
        /// </summary>
        public const ulong PROT_VERSION_100 = 100;
        public const ulong PROT_CURRENT_VERSION = PROT_VERSION_100;
        /// <summary>
        /// Marking the field readonly fixes only the array reference. Any code can still assign
        /// elements, and such a change is seen by every reader of the table.
        /// </summary>
        public static readonly ulong[] Table_ProtocollVersionsSupported = new ulong[] { PROT_VERSION_100 };
        /// <summary>
        /// The rates are not sorted; 115200 is at index 0. Any code that picks a rate by its
        /// position depends on this exact order.
        /// </summary>
        public static readonly ulong[] Table_PrnBaudRate = new ulong[] { 115200, 9600, 38400, 19200, 57600 };

        
        /// <summary>
        /// Command names are plain text tokens, so a match on them is exact and case-sensitive
        /// under default string comparison. Renaming one changes what the program sends or expects.
        /// </summary>
        public static readonly String CMDTYPE_PROTVER = "ProtVer";
        public static readonly String CMDTYPE_HEADERSETUP = "HeaderSetup";
        public static readonly String CMDTYPE_IDLIST = "IdList";
        public static readonly String CMDTYPE_IDINFO = "IdInfo";
        public static readonly String CMDTYPE_SETIDVALUE = "SetIdValue";
        public static readonly String CMDTYPE_SETVALUES = "SetValues";
        public static readonly String CMDTYPE_GETPRNLIFEINFO = "GetPrnLifeInfo";
        public static readonly String CMDTYPE_GETPRNDEVICEINFO = "GetPrnDeviceInfo";
        public static readonly String CMDTYPE_GETPRNHEADINFO = "GetPrnHeadInfo";
        public static readonly String CMDTYPE_GETDEVICESN = "GetDeviceSN";
        public static readonly String CMDTYPE_DATAAVAILABLE = "DataAvailable";
        public static readonly String CMDTYPE_GETSCODES = "GetSCodes";
        public static readonly String CMDTYPE_LOGOSTYPE = "LogosType";
        public static readonly String CMDTYPE_LOGOSIDLIST = "LogosIdList";
        public static readonly String CMDTYPE_GETLOGO = "GetLogo";
        public static readonly String CMDTYPE_GETMODULESLIST = "GetModulesList";
        public static readonly String CMDTYPE_GETMODULESSUPPORTED = "GetModulesSupported";
        public static readonly String CMDTYPE_GETTOOLSSUPP = "GetToolsSupported";
        public static readonly String CMDTYPE_GETTOOLRET = "GetToolResult";
        public static readonly String CMDTYPE_GETMODULEFONT = "GetModuleFont";
        public static readonly String CMDTYPE_GETAFONTSUPPORTED = "GetAFontSupported";
        public static readonly String CMDTYPE_GETAFONTLIST = "GetAFontList";
        public static readonly String CMDTYPE_GETAFONT = "GetAFont";
        public static readonly String CMDTYPE_GETUPGRADEINFO = "GetUpgradeInfo";
        public static readonly String CMDTYPE_GETUPGRADECONFIRMATION = "GetUpgradeConfirmation";
        public static readonly String CMDTYPE_GETGENSTATUSINFO = "GetGeneralStatusInfo";
        public static readonly String CMDTYPE_GETEXTSTATUSINFO = "GetExtendedStatusInfo";
        public static readonly String CMDTYPE_GETGENSTATUS = "GetGeneralStatus";
        public static readonly String CMDTYPE_GETEXTSTATUS = "GetExtendedStatus";
        public static readonly String CMDTYPE_GETBLACKMARKINTINFO = "GetBlkMarkInteractionInfo";
        public static readonly String CMDTYPE_GETBLACKMARKINTFVALUE = "GetBlkMarkInteractionFVal";
        public static readonly String CMDTYPE_GETBLACKMARKINTPICTURE = "GetBlkMarkInteractionImg";
        public static readonly String CMDTYPE_GETFEEDERSTATUS = "GetFeederStatus";
        public static readonly String CMDTYPE_GETOPTFEATSUPP = "GetOptionalFeaturesSupported";
        public static readonly String CMDTYPE_GETOPTFEATBURNED = "GetOptionalFeaturesBurned";
        public static readonly String CMDTYPE_GETOPTFEATCOMMKEY = "GetOptionalFeaturesCommunicationKey";
        public static readonly String CMDTYPE_GETOPTFEATVALUEMV = "GetOptionalFeaturesValueMV";



        /// <summary>
        /// STX, ETX, ACK and NACK are the standard ASCII control codes with these values. NULL is
        /// the zero byte.
        /// </summary>
        public static readonly Byte NULL = 0x00;
        public static readonly Byte STX = 0x02;
        public static readonly Byte ETX = 0x03;
        public static readonly Byte ACK = 0x06;
        public static readonly Byte NACK = 0x15;

        /// <summary>
        /// These are the ASCII codes for '&lt;', '&gt;', '%', space, '+', '-' and '.', kept as
        /// bytes so they can be compared directly with raw buffer contents.
        /// </summary>
        public static readonly Byte CMIN = 0x3c;
        public static readonly Byte CMAX = 0x3e;
        public static readonly Byte CPERC = 0x25;
        public static readonly Byte CSPACE = 0x20;
        public static readonly Byte CPLUS = 0x2B;
        public static readonly Byte CMINUS = 0x2D;
        public static readonly Byte CDOT = 0x2E;

        /// <summary>
        /// All page margins are equal at 10, so a layout that trims 10 from each side of a width W
        /// leaves W − 20 for content.
        /// </summary>
        public static readonly int PRNSETT_ROWHEIGHT = 35;
        public static readonly int PRINT_MARGIN_L = 10;
        public static readonly int PRINT_MARGIN_R = 10;
        public static readonly int PRINT_MARGIN_T = 10;
        public static readonly int PRINT_MARGIN_B = 10;
        public static readonly int PRINT_LEFTMARGIN_DESCR = 10;
        public static readonly int PRINT_LEFTMARGIN_TEXT = 10;
        public static readonly int PRINT_LEFTMARGIN_HEADER = 10;
        public static readonly int PRINT_BOTTOMMARGIN_PICTURE = 15;
        /// <summary>
        /// The name is handed to WPF as a font family name. If the family is missing on the
        /// machine, WPF falls back to another font instead of failing.
        /// </summary>
        public static readonly String PRINT_FNT_NAME = "Tahoma";
        public static readonly int PRINT_FNT_SIZE = 10;

        /// <summary>
        /// These values share one unit within each group. Changing one timeout alone changes how
        /// long that single step may wait before it gives up.
        /// </summary>
        public static readonly int SENDMODULE_SLEEP = 20;
        /// <summary>
        /// If a payload is split at this size, 10000 bytes goes out as 4096, 4096 and 1808.
        /// </summary>
        public static readonly int SENDMODULE_PACKSIZE = 4096;
        public static readonly int SENDMODULE_TIMEOUT = 4000;
        /// <summary>
        /// Waiting for an answer is allowed 30 times the 2000 allowed for a plain write. This gap
        /// keeps a slow device reply apart from a stalled write.
        /// </summary>
        public static readonly int SENDMODULE_WAITANSW_TO = 60000;
        public static readonly int SENDMODULE_WAITANSWBLUETOOTH_TO = 60000;
        public static readonly int SENDMODULE_WRITEBT_TO = 20000;
        public static readonly int SENDMODULE_WRITEMODULERFID_TO = 2000;
        public static readonly int SENDMODULE_WRITE_TO = 2000;
        public static readonly int SENDLOGO_WAITANSW_TO = 20000;
        public static readonly int SENDAFONTS_WAITANSW_TO = 45000;


        /// <summary>
        /// Settings definition
        /// </summary>
        public static readonly Int32 SETTINGS_DEFAULT = 0;
        /// <summary>
        /// Enables ”Log” files communication
        /// </summary>
        public static readonly Int32 SETTINGS_ENABLELOGCOMM = 1;
        /// <summary>
        /// Internal for use Test server (integers>2) 
        /// </summary>
        public static readonly Int32 SETTINGS_TESTSERVER = 2;

        /// <summary>
        /// Each version string is produced by ConsoleManager.DecodeTextWide while the class
        /// initializer runs, so the text cannot be read from the source. An exception thrown there
        /// would appear as a TypeInitializationException on the first use of any GenericConst
        /// static member.
        /// </summary>
        public static readonly String FILE_VERSION_101 = ConsoleManager.DecodeTextWide(689608071, 5, 7L);
        public static readonly String FILE_VERSION_102 = ConsoleManager.DecodeTextWide(689608067, 8, 7L);
        public static readonly String FILE_VERSION_103 = ConsoleManager.DecodeTextWide(689607795, 3, 9L);
        public static readonly String FILE_VERSION_104 = ConsoleManager.DecodeTextWide(689607800, 1, 1L);
        public static readonly String FILE_VERSION_105 = ConsoleManager.DecodeTextWide(689607798, 8, 10L);
        public static readonly String FILE_VERSION_106 = ConsoleManager.DecodeTextWide(689607782, 1, 11L);
        public static readonly String FILE_VERSION_107 = ConsoleManager.DecodeTextWide(689607784, 4, 1L);
        public static readonly String FILE_VERSION_108 = ConsoleManager.DecodeTextWide(689607767, 2, 12L);
        public static readonly String FILE_VERSION_109 = ConsoleManager.DecodeTextWide(689607762, 8, 6L);

        /// <summary>
        /// FILE_SIGN and FILE_SIGN_END form a pair of start and end markers. Code that writes the
        /// first marker has to write the second for the pair to match.
        /// </summary>
        public static readonly String FILE_SIGN = ConsoleManager.DecodeTextWide(689607745, 2, 9L);
        public static readonly String FILE_SIGN_END = ConsoleManager.DecodeTextWide(689607741, 2, 11L);
        /// <summary>
        /// This copies the reference from FILE_VERSION_109. It holds the text only because the
        /// declaration sits below that field. Placed above it, the field would stay null.
        /// </summary>
        public static readonly String FILE_CURRENT_VERSION = FILE_VERSION_109;


        /// <summary>
        /// The PBSC format has its own start and end markers, separate from FILE_SIGN and
        /// FILE_SIGN_END.
        /// </summary>
        public static readonly String FILE_SIGN_PBSC = ConsoleManager.DecodeTextWide(689607707, 4, 3L);
        public static readonly String FILE_SIGN_PBSC_END = ConsoleManager.DecodeTextWide(689607929, 7, 14L);
        /// <summary>
        /// The PBSC format tracks its own version and currently uses FILE_VERSION_101, not
        /// FILE_VERSION_109. The textual-order rule applies here too.
        /// </summary>
        public static readonly String FILE_CURRENT_VERSION_PBSC = FILE_VERSION_101;


        /// <summary>
        /// Extensions and descriptions are kept as pairs per file kind. Each FILE_EXTENSION_x sits
        /// beside its FILE_DESCRIPTION_x, so keep them in step when adding a kind.
        /// </summary>
        public static readonly String FILE_SL_EXTENSION = ConsoleManager.DecodeTextWide(689607874, 7, 12L);
        public static readonly String FILE_L_DESCRIPTION = ConsoleManager.DecodeTextWide(689607884, 6, 11L);
        public static readonly String FILE_S_DESCRIPTION = ConsoleManager.DecodeTextWide(689605488, 8, 10L);
        public static readonly String FILE_EXTENSION_TXT = ConsoleManager.DecodeTextWide(689605377, 5, 8L);
        public static readonly String FILE_DESCRIPTION_TXT = ConsoleManager.DecodeTextWide(689605390, 3, 6L);
        public static readonly String FILE_EXTENSION_ZPD = ConsoleManager.DecodeTextWide(689605599, 7, 12L);
        public static readonly String FILE_DESCRIPTION_ZPD = ConsoleManager.DecodeTextWide(689605568, 1, 12L);
        public static readonly String FILE_EXTENSION_PRN = ConsoleManager.DecodeTextWide(689605525, 1, 14L);
        public static readonly String FILE_DESCRIPTION_PRN = ConsoleManager.DecodeTextWide(689605529, 4, 2L);
        /// <summary>
        /// Unlike the lines around it, this value comes from SetDateTimeTag. Initializing
        /// GenericConst therefore also pulls in that class's static setup.
        /// </summary>
        public static readonly String FILE_EXTENSION_C = SetDateTimeTag.DecodeLiteral(null, 4, 1553388441);
        public static readonly String FILE_DESCRIPTION_C = ConsoleManager.DecodeTextWide(689605204, 4, 2L);
        public static readonly String FILE_EXTENSION_CFN = ConsoleManager.DecodeTextWide(689605182, 5, 2L);
        public static readonly String FILE_DESCRIPTION_CFN = ConsoleManager.DecodeTextWide(689605155, 3, 11L);
        /// <summary>
        /// This also comes from SetDateTimeTag, through DecodeString with null in two argument
        /// places.
        /// </summary>
        public static readonly String FILE_EXTENSION_MODULE = SetDateTimeTag.DecodeString(null, 1, 40858842, null);
        public static readonly String FILE_DESCRIPTION_MODULE = ConsoleManager.DecodeTextWide(689605360, 2, 9L);
        /// <summary>
        /// This is the only entry that uses ConsoleManager.DecodeText rather than DecodeTextWide.
        /// </summary>
        public static readonly String FILE_EXTENSION_PSW = ConsoleManager.DecodeText(1057311228, 0, null);
        public static readonly String FILE_DESCRIPTION_PSW = ConsoleManager.DecodeTextWide(689605316, 7, 0L);
        public static readonly String FILE_DESCRIPTION_PSW_PFW_AND_MODULE = ConsoleManager.DecodeTextWide(689605268, 6, 10L);
        public static readonly String FILE_DESCRIPTION_PFW_AND_MODULE = ConsoleManager.DecodeTextWide(689604972, 4, 11L);
        public static readonly String FILE_EXTENSION_SPT = ConsoleManager.DecodeTextWide(689604923, 3, 6L);
        public static readonly String FILE_DESCRIPTION_SPT = ConsoleManager.DecodeTextWide(689604896, 1, 11L);
        public static readonly String FILE_EXTENSION_PBSC = ConsoleManager.DecodeTextWide(689605109, 4, 1L);
        public static readonly String FILE_DESCRIPTION_PBSC = ConsoleManager.DecodeTextWide(689605113, 0, 10L);
        /// <summary>
        /// The licence strings come as two begin/end pairs: one frames the licence info and the
        /// other frames the licence itself.
        /// </summary>
        public static readonly String FILE_LIC_INFO_BEGIN = ConsoleManager.DecodeTextWide(689605026, 7, 14L);
        public static readonly String FILE_LIC_INFO_END = ConsoleManager.DecodeTextWide(689605010, 1, 4L);
        public static readonly String FILE_LIC_BEGIN = ConsoleManager.DecodeTextWide(689605019, 4, 6L);
        public static readonly String FILE_LIC_END = ConsoleManager.DecodeTextWide(689604726, 3, 4L);
        /// <summary>
        /// The two separator strings are assigned here like the other strings, not written as
        /// literals.
        /// </summary>
        public static readonly String SEP_LINES = ConsoleManager.DecodeTextWide(689604715, 2, 10L);
        public static readonly String SEP_ASTER = ConsoleManager.DecodeTextWide(689604825, 3, 11L);

        /// <summary>
        /// Minimum splash time. We take it, even we initialize faster. 
        /// </summary>
        public static readonly int MINIMUM_SPLASH_TIME = 1500;


        /// <summary>
        /// wait times for answers
        /// </summary>
        public static readonly int GETPROTOCOLVERSION_TIMEOUT = 12000;
		/// <summary>
		/// The value equals 0xFFFFFF, which is 2^24 − 1.
		/// </summary>
		public static readonly int DEFMAXIMAGESIZEVALUE = 16777215;

		/// <summary>
		/// Fixed size for the video list window, 1070 wide by 577 high.
		/// </summary>
		public static readonly int VIDEOLIST_WINDOWS_WIDTH = 1070;
		public static readonly int VIDEOLIST_WINDOWS_HEIGHT = 577;


        /// <summary>
        /// Four distances in ascending order. Valid indexes are therefore 0 to 3.
        /// </summary>
        public static readonly int[] Blackmark_ScanDistances = new int[] { 80, 250, 400, 700 };
        /// <summary>
        /// This lies within the 0..3 range of Blackmark_ScanDistances. Used as an index, it selects
        /// 250.
        /// </summary>
        public static readonly int Blackmark_ScanDistances_def = 1;


        /// <summary>
        /// Filter for the show list of accepted devices.
        /// </summary>
        public static readonly int[] USbDevice_IncludeEnum = new int[] { 12156, 24581 };
        
        /// <summary>
        /// Shared texts. The text members are hidden behind decoder calls in this program and
        /// their keys are not in the source.
        /// </summary>
        public static readonly String EMPTY_STRING = String.Empty;
        public static readonly String PLEASE_WAIT = String.Empty;       // hidden text, not in the source
        public static readonly String APPNAME = String.Empty;           // hidden text, not in the source
        public static readonly String OLD_SOFTWARE_NAME = String.Empty; // hidden text, not in the source
        public static readonly String FALSE_CONST = String.Empty;       // hidden text, not in the source
        public static readonly String PRINT_TEXT_MAXSIZE = String.Empty; // hidden text, not in the source

        #region ENUMS

        /// <summary>
        /// Setup item kinds as saved to file; the values follow the PROT_TYPE_* codes.
        /// </summary>
        public enum SetupItem_Type : Int32
        {
            LIST = PROT_TYPE_LIST,
            NUMERIC = PROT_TYPE_NUMERIC,
            DATATIME = PROT_TYPE_DATETIME,
            STRING = PROT_TYPE_STRING,
            CHECKBOXES = PROT_TYPE_CHECKBOXES
        }

        /// <summary>
        /// Tool identifiers; callers cast them to the tool type to read its description.
        /// </summary>
        public enum ToolId : Int32
        {
            ReadNumItem
        }

        /// <summary>
        /// The codes fall into bands that can be told apart by bits. The control codes 0x11 to 0x14
        /// share bit 0x10. The value codes share bit 0x1000 and add one bit each among 0x100,
        /// 0x200, 0x400 and 0x800.
        /// </summary>
        public enum FieldDataType:Int32
        {
            FTYPE_NONE = 0x0000,
            FTYPE_CONTROL = 0x0010,
            /// <summary>
            /// These count up from FTYPE_CONTROL, giving STX = 0x11, ETX = 0x12, ACK = 0x13 and
            /// NACK = 0x14.
            /// </summary>
            FTYPE_STX = FTYPE_CONTROL + 1,
            FTYPE_ETX = FTYPE_CONTROL + 2,
            FTYPE_ACK = FTYPE_CONTROL + 3,
            FTYPE_NACK = FTYPE_CONTROL + 4,

            /// <summary>
            /// Imported second byte into value. 
            /// </summary>
            FTYPE_VALUE = 0x1000,
            /// <summary>
            /// For example, 0x1100 &amp; 0x1000 is non-zero, while 0x0013 &amp; 0x1000 is zero.
            /// </summary>
            FTYPE_VSTRING_VALUE = 0x1100,
            FTYPE_VINT_VALUE = 0x1200,
            FTYPE_VCMDID_VALUE = 0x1400,
            FTYPE_STRING_VALUE = 0x1800,
            /// <summary>
            /// Further value kinds; their codes are not in the source, so they take free values
            /// inside the FTYPE_VALUE band.
            /// </summary>
            FTYPE_VFLOAT_VALUE = 0x1300,
            FTYPE_PARAMID_VALUE = 0x1500,
            FTYPE_NAME_VALUE = 0x1600,
            FTYPE_EMPTY = 0x2000,
            /// <summary>
            /// 0x3000 is FTYPE_VALUE | FTYPE_EMPTY. A test for the 0x1000 bit, or for the 0x2000
            /// bit, therefore matches this member as well.
            /// </summary>
            FTYPE_VDATABYTES = 0x3000
        }

        #endregion    //ENUMS

        #region COLORS

        /// <summary>
        /// Color.FromRgb sets alpha to 255, so every colour here is fully opaque.
        /// </summary>
        public static readonly Color COLORS_SYSTEMGREY = Color.FromRgb(177, 177, 177);
        public static readonly Color COLORS_SYSTEMGREYLIGHT = Color.FromRgb(240, 240, 240);
        public static readonly Color COLORS_SYSTEMGREYDARK = Color.FromRgb(203, 203, 203);
        public static readonly Color COLORS_SYSTEMYELLOW = Color.FromRgb(243, 243, 21);
        public static readonly Color COLORS_SYSTEMBLACK = Color.FromRgb(0, 0, 0);
        public static readonly Color COLORS_SYSTEMWHITE = Color.FromRgb(255, 255, 255);
        public static readonly Color COLORS_SYSTEMSEMIBLACK = Color.FromRgb(51, 51, 51);
        public static readonly Color COLORS_SYSTEMCYAN = Color.FromRgb(0, 255, 255);
        public static readonly Color COLORS_SYSTEMGREEN = Color.FromRgb(91, 175, 9);
        public static readonly Color COLORS_SYSTEMAGENTA = Color.FromRgb(255, 0, 255);

        /// <summary>
        /// The disabled and selected variants lower every channel of the main colour. For example,
        /// red goes from 51 to 42 for disabled and to 27 for selected.
        /// </summary>
        public static readonly Color COLORS_SYSTEM_MAIN = Color.FromRgb(51, 79, 92);
        public static readonly Color COLORS_SYSTEM_MAIN_DISABLE = Color.FromRgb(42, 65, 71);
        public static readonly Color COLORS_SYSTEM_MAIN_SEL = Color.FromRgb(27, 54, 64);
        public static readonly Color COLORS_SYSTEM_MAIN_UNSELTEXT = Color.FromRgb(125, 126, 127);

        #endregion //COLORS
    }
}
