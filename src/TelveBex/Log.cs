/*
 * A static logger that filters messages by destination and level, prefixes them with a caller
 * name, an indent and a timestamp, and appends them to one status file. Write checks the
 * destination and level, calls Init on first use, and hands the formatted line to Log_ToFile. Init
 * and Log_ToFile share the Logger lock and the folder and file paths that Init sets. Before each
 * write, Log_ToFile moves the file aside once it reaches the size limit.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace TelveBex
{
    public static class Log
    {
        #region constants
        /// <summary>
        /// Init joins these pieces after the personal special folder's path, giving a folder like
        /// &lt;personal&gt;\CUSTOM\TelveBex\Log.
        /// </summary>
        public const string PATHCUSTOM = "\\CUSTOM";
        public const string PATHAPP = "\\TelveBex";
        public const string PATHLOG = "\\Log";
        public const string FILENAME_LSTATUS = "status.log";
        /// <summary>
        /// Destination codes compared with m_bLogDestination. LOG_DISABLE makes Init, MFNAMECLASS,
        /// Write and Log_ToFile return early, and Write produces output only for LOG_TOFILE.
        /// </summary>
        public const byte LOG_DISABLE = 0;
        public const byte LOG_TOFILE = 1;
        public const byte LOG_TONET = 2;
        /// <summary>
        /// Size in bytes at which Log_ToFile moves the file aside. It is checked before each write,
        /// so a file can pass this size by the last message written.
        /// </summary>
        public const int MAXLOGFILESIZE = 2000000;  //2MB
        public const string LOGINDENT = "--";

        //debugging levels
        public const byte DBGLVL_OFF = 0;
        public const byte DBGLVL_MINIMUM = 1;
        public const byte DBGLVL_DEFAULT = 2;
        public const byte DBGLVL_MEDIUM = 3;
        public const byte DBGLVL_HIGH = 4;
        // Levels of the parser messages: its steps at the default level, each field it reads at the highest.
        public const byte LOGAPP = DBGLVL_DEFAULT;
        public const byte LOGCOMM = DBGLVL_HIGH;
        /// <summary>
        /// Write drops any message whose level is above BLogVerbosity. With this value of 0, only
        /// messages logged at DBGLVL_OFF reach the file until BLogVerbosity is raised.
        /// </summary>
        public const byte VERBOSITY_DEFAULT = 0;
        #endregion

        #region variables
        #region private
        static byte m_bLogDestination = LOG_TOFILE;
        static byte m_bLogVerbosity = VERBOSITY_DEFAULT;
        /// <summary>
        /// Lock shared by Init's folder creation and every file write in Log_ToFile, so concurrent
        /// writers don't interleave rotation, creation and appending.
        /// </summary>
        static object Logger = new object();
        /// <summary>
        /// Set only by Init. Log_ToFile won't write while it is false, which is why Write calls
        /// Init first.
        /// </summary>
        static bool m_bInitialized = false;
        static string m_strLogFilePath;
        static string m_strLogFolder;
        static Environment.SpecialFolder m_DesktopFolder = Environment.SpecialFolder.Personal;
        #endregion
        #region public
        public static string LogFolder
        {
            get { return m_strLogFolder; }
            set { m_strLogFolder = value; }
        }
        public static string LogFilePath
        {
            get { return m_strLogFilePath; }
            set { m_strLogFilePath = value; }
        }
        public static byte BLogDestination
        {
            get { return m_bLogDestination; }
            set { m_bLogDestination = value; }
        }
        public static byte BLogVerbosity
        {
            get { return m_bLogVerbosity; }
            set { m_bLogVerbosity = value; }
        }
        #endregion

        #endregion
        #region methods
        /// <summary>
        /// initializes debug-logging 
        /// </summary>
        public static void Init()
        {
            // While logging is disabled, Init creates nothing and leaves the flag false. A Write
            // after logging is enabled runs Init then.
            if (m_bLogDestination == LOG_DISABLE)
            {
                return;
            }
            if (m_bInitialized)
            {
                return;
            }
            lock (Logger)
            {
                LogFolder = Environment.GetFolderPath(m_DesktopFolder) + PATHCUSTOM + PATHAPP + PATHLOG;
                // CreateDirectory builds every missing folder in the chain and does nothing if the
                // folder already exists.
                Directory.CreateDirectory(LogFolder);
            }
            LogFilePath = Path.Combine(LogFolder, FILENAME_LSTATUS);
            m_bInitialized = true;
        }
        /// <summary>
        /// this method fetch active function-name.
        /// </summary>
        /// <returns></returns>
        public static string MFNAMECLASS()
        {
            if (m_bLogDestination == LOG_DISABLE)
            {
                // A single space keeps the leading-space shape of the prefix and skips the stack
                // walk.
                return " ";
            }
            StackTrace x = new StackTrace();
            // Frame 0 is this method and frame 1 is its caller. A call from method Run of class
            // TelveBex.App therefore returns " TelveBex.App::Run".
            string strClassName = " " + x.GetFrame(1).GetMethod().DeclaringType.FullName + "::" + x.GetFrame(1).GetMethod().Name;
            return strClassName;
        }
        /// <summary>
        /// log wrapper (exception)
        /// </summary>
        /// <param name="exc"></param>
        public static void Write(string strMainClassName, byte bVerbosity, Exception exc)
        {
            // At DBGLVL_MEDIUM or higher, the full ToString, including any inner exceptions, is
            // logged. Below that, only the type, message, stack trace and target site are logged.
            if (bVerbosity >= DBGLVL_MEDIUM) { Write(strMainClassName, bVerbosity, "Exception: " + exc.GetType() + exc.ToString()); }
            else { Write(strMainClassName, bVerbosity, "Exception: " + exc.GetType() + "\r\n" + exc.Message + "(" + exc.StackTrace + ":" + exc.TargetSite + ")"); }
        }
        /// <summary>
        /// log wrapper (string)
        /// </summary>
        public static void Write(string strMainClassName, byte bVerbosity, string strLogTextMessage)
        {
            if (m_bLogDestination == LOG_DISABLE) { return; }
            if (bVerbosity > BLogVerbosity) { return; }
            if (!m_bInitialized) { Init(); }
            string strIndent = "";
            // The indent repeats LOGINDENT level minus one times, so level 4 gives "------".
            // Levels 0 and 1 give none, because the loop bound is not positive.
            for (int i = 0; i < bVerbosity - 1; i++) { strIndent += LOGINDENT; }

            string strLogText = strMainClassName + strIndent + strLogTextMessage;

            DateTime _dateTime = DateTime.Now;
            // Prefix of month/day/two-digit year and 24-hour time to milliseconds, in brackets and
            // followed by a colon.
            string strLogMessage = String.Format("[{0:MM/dd/yy - HH:mm:ss.fff}]:", _dateTime);

            if (m_bLogDestination == LOG_TOFILE)
            {
                Log_ToFile(bVerbosity, strLogMessage, strLogText);
            }
        }
        #region helper methods
        
        private static void Log_ToFile(byte bVerbosity, string strLogMessage, string strLogText)
        {
            if (m_bLogDestination == LOG_DISABLE) { return; }
            if (!m_bInitialized) { return; }
            lock (Logger)
            {
                // Any exception from rotating, creating or appending is discarded here, so a
                // logging failure never reaches the caller and its message is lost.
                try
                {
                    string strMessage = strLogMessage;
                    #region RenameFile
                    //Check if Log-File already exists
                    if (File.Exists(LogFilePath))
                    {
                        // File Size
                        FileInfo info = new FileInfo(LogFilePath);
                        if (info.Length >= Log.MAXLOGFILESIZE)
                        {
                            DateTime today = DateTime.Now;
                            string strOldFile = LogFolder + "\\LogOLD[" +
                                String.Format("{0:yyyyMMdd_HHmmss}3", today) + "].log";
                            File.Move(LogFilePath, strOldFile);
                        }
                    }
                    #endregion
                    #region Create File
                    // A new file starts with a line holding only the timestamp and " {new file}".
                    // The message itself is then appended as its own line.
                    if (!File.Exists(LogFilePath))
                    {
                        using (StreamWriter outfile = new StreamWriter(LogFilePath))
                        {
                            outfile.WriteLine(strMessage + " {new file}");
                        }
                    }
                    #endregion
                    using (StreamWriter outfile = File.AppendText(LogFilePath))
                    {
                        outfile.WriteLine(strLogMessage + strLogText);
                    }
                }
                catch (Exception) { }
            }
        }
        #endregion
        #endregion
    }
}
