/*
 * Stores the tool's command-line options as process-wide static properties, each a plain wrapper
 * over a private static field with no checks. Display flags, upgrade settings, the log path and
 * optional registry values all live here, so every reader shares one set of values. Init writes
 * every option back to its default and should run before options are assigned, because anything
 * set earlier is overwritten.
 */
using TelveBex.Upgrade;

namespace TelveBex
{
    /// <summary>
    /// No member needs an instance, so creating one only reaches the same shared static values.
    /// </summary>
    public class CommandLineVars
    {
        #region Global var
        private static bool showLogMenu;
        public static bool ShowLogMenu
        {
            get { return showLogMenu; }
            set { showLogMenu = value; }
        }
        private static bool showPrnLifeInfo;
        public static bool ShowPrnLifeInfo
        {
            get { return showPrnLifeInfo; }
            set { showPrnLifeInfo = value; }
        }

        private static bool showAllFonts;
        public static bool ShowAllFonts
        {
            get { return showAllFonts; }
            set { showAllFonts = value; }
        }
        private static bool internalMode;
        public static bool InternalMode
        {
            get { return internalMode; }
            set { internalMode = value; }
        }
        #endregion

        #region Update
        /// <summary>
        /// Holds 0 until Init runs and sets it to 1, so reads made before Init see a different
        /// value.
        /// </summary>
        private static int timeM;
        public static int TimeM
        {
            get
            {
                return timeM;
            }
            set
            {
                timeM = value;
            }
        }

        /// <summary>
        /// Until Init assigns NONE, this holds the enum's default value, which the code does not
        /// show to be NONE.
        /// </summary>
        private static UpgradePrinter.UPGRADEMODE upgradeMode;
        public static UpgradePrinter.UPGRADEMODE UpgradeMode
        {
            get { return upgradeMode; }
            set { upgradeMode = value; }
        }

        private static UpgradePrinter.BOOTLOADERMODE bootloaderMode;
        public static UpgradePrinter.BOOTLOADERMODE BootloaderMode
        {
            get { return bootloaderMode; }
            set { bootloaderMode = value; }
        }

        private static bool resetPrinterAfterOP;
        public static bool ResetPrinterAfterOP
        {
            get { return resetPrinterAfterOP; }
            set { resetPrinterAfterOP = value; }
        }

        private static bool disableResetIfNoOperation;
        public static bool DisableResetIfNoOperation
        {
            get { return disableResetIfNoOperation; }
            set { disableResetIfNoOperation = value; }
        }

        private static bool writeOnlyDifferences;
        public static bool WriteOnlyDifferences
        {
            get { return writeOnlyDifferences; }
            set { writeOnlyDifferences = value; }
        }

        /// <summary>
        /// Both version-check flags are false until Init and true after it, so reading them before
        /// Init gives the opposite of the defaults.
        /// </summary>
        private static bool allowUpdateIfMinor;
        public static bool AllowUpdateIfMinor
        {
            get { return allowUpdateIfMinor; }
            set { allowUpdateIfMinor = value; }
        }

        private static bool allowUpdateIfEqual;
        public static bool AllowUpdateIfEqual
        {
            get { return allowUpdateIfEqual; }
            set { allowUpdateIfEqual = value; }
        }

        /// <summary>
        /// Null after Init means no log path was supplied.
        /// </summary>
        private static string logPath;
        public static string LogPath
        {
            get { return logPath; }
            set { logPath = value; }
        }

        private static bool forceSetIDs;
        public static bool ForceSetIDs
        {
            get { return forceSetIDs; }
            set { forceSetIDs = value; }
        }
        #endregion

        /// <summary>
        /// Nullable so that null can mean the setting was not supplied, which keeps an explicit 0
        /// distinct from no value.
        /// </summary>
        private static int? regParamSettings;
        private static int? regParamVerbosity;
        private static int? regParamMaxLogFileSizeMB;
        public static int? RegParamSettings
        {
            get { return regParamSettings; }
            set { regParamSettings = value; }
        }
        public static int? RegParamVerbosity
        {
            get { return regParamVerbosity; }
            set { regParamVerbosity = value; }
        }
        public static int? RegParamMaxLogFileSizeMB
        {
            get { return regParamMaxLogFileSizeMB; }
            set { regParamMaxLogFileSizeMB = value; }
        }

        #region Functions
        /// <summary>
        /// Calling Init again discards every option set so far, including values taken from the
        /// command line.
        /// </summary>
        public static void Init()
        {
            ShowLogMenu = false;
            ShowPrnLifeInfo = false;
            ShowAllFonts = false;
            InternalMode = false;

            ///Update mode
            TimeM = 1;
            UpgradeMode = UpgradePrinter.UPGRADEMODE.NONE;
            BootloaderMode = UpgradePrinter.BOOTLOADERMODE.NONE;
            ResetPrinterAfterOP = false;
            DisableResetIfNoOperation = false;
            WriteOnlyDifferences = false;
            // With both flags true, an update is allowed for lower and equal versions, so a caller
            // must clear them to block those cases.
            AllowUpdateIfMinor = true;
            AllowUpdateIfEqual = true; ///always update even versions are equal

            LogPath = null;

            ForceSetIDs = false;

            // Reset to null rather than 0 so that no registry setting is treated as given.
            RegParamSettings = null;
            RegParamVerbosity = null;
            RegParamMaxLogFileSizeMB = null;
        }
        #endregion
    }
}
