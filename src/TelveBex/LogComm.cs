using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

//-------------------------------------------------------------------------------
// This file defines the communication log handling class                             
//--------------------------------------------------------------------------------
namespace TelveBex
{
    /// <summary>
    /// Comulnication loging class
    /// </summary>
    public static class LogComm
    {
        public const String PATHCUSTOM = @"\CUSTOM";
        public const String PATHAPP = @"\TelveBex";
        public const String PATHLOG = @"\Log";
        public const String FILENAME_LSTATUS = @"comm.log";

        // Standard Log Destinations
        public const byte LOG_DISABLE = 0;
        public const byte LOG_TOFILE = 1;
        public const byte LOG_TONET = 2;

        // Standard Max File Length = 6 Mbytes
        public const int MAXLOGFILESIZE = 6000000;

        public const String LOGINDENT = @"--";


        // Printer Debug Message Levels
        /// <summary>
        /// no debug message should be generated
        /// </summary>
        public const byte DBGLVL_OFF = 0;
        /// <summary>
        /// includes only error messages, trace messages of ISR
        /// </summary>
        public const byte DBGLVL_MINIMUM = 1;
        /// <summary>
        /// in addtion to MINIMUM, includes: calling of send datastream 
        /// performed status of job granted busy
        /// lost of Motion - HostData
        /// </summary>
        public const byte DBGLVL_DEFAULT = 2;
        /// <summary>
        /// in addtion to DEFAULT, includes every ESC calculation and read a state changed with a new information
        /// </summary>
        public const byte DBGLVL_MEDIUM = 3;
        /// <summary>
        /// includes all messages and print delay evaluation
        /// </summary>
        public const byte DBGLVL_HIGH = 4;

        //-------------------------------------------//
        // Verbosity Levels
        /// <summary>
        ///  default verbosity, all what is declared as verbosity parameter 0 is visible
        /// </summary>
        public const byte VERBOSITY_DEFAULT = 0;

        
        // Default Configuration, log to file, with default verbosity
        private static byte m_bLogDestination = LOG_TOFILE;
        private static byte m_bVerbosity = VERBOSITY_DEFAULT;

        private static readonly object m_objLock = new object();
        
        private static Boolean m_bInited = false;

        /// <summary>
        /// Log informations basic folder
        /// </summary>
        private static Environment.SpecialFolder m_efLogHomeFolder = Environment.SpecialFolder.Personal;

        /// <summary>
        /// Log folder 
        /// </summary>
        private static String m_strLogFolder = "";

        /// <summary>
        /// Log file path for this log file
        /// </summary>
        private static String m_strLogFilePath = "";

        // Public Handling Properties
        #region Public Handling Properties
        /// <summary>
        /// Logging folder of log files
        /// </summary>
        public static String LogFolder
        {
            get { return m_strLogFolder; }
            set { m_strLogFolder = value; }
        }

        /// <summary>
        /// Log file path by default m_LogFolder plus log file name
        /// </summary>
        public static String LogFilePath
        {
            get { return m_strLogFilePath; }
            set { m_strLogFilePath = value; }
        }

        /// <summary>
        /// Log destination See: LOG_DISABLE, LOG_TOFILE, LOG_TONET, etc
        /// </summary>
        public static byte BLogDestination
        {
            get { return m_bLogDestination; }
            set { m_bLogDestination = value; }
        }

        /// <summary>
        /// Log Verbosity 0: less 
        /// </summary>
        public static byte BLogVerbosity
        {
            get { return m_bVerbosity; }
            set { m_bVerbosity = value; }
        }
        #endregion Public Handling Properties

        /// <summary>
        /// This function should be called befor any write
        /// </summary>
        public static void Init()
        {
            // Nothing to do when logging is disabled
            if (m_bLogDestination == LOG_DISABLE)
                return;

            // Init only once
            if (m_bInited)
                return;

            // The m_bInited check above sits outside this lock, so two first callers can both
            // build the folder path; CreateDirectory succeeds on an existing folder.
            lock (m_objLock)
            {
                // Get folder by default is personal (similar to appdata under vs2008, varies 
                // from device to device) 
                LogFolder = Environment.GetFolderPath(m_efLogHomeFolder);

                // Each level is created in turn below the personal folder, building
                // ...\CUSTOM\TelveBex\Log.
                LogFolder += PATHCUSTOM;
                // Ensure that folder does exists
                Directory.CreateDirectory(LogFolder);

                // Fix app path for logging ewents
                LogFolder += PATHAPP;
                Directory.CreateDirectory(LogFolder);
                LogFolder += PATHLOG;
                // Ensure that folder does exists
                Directory.CreateDirectory(LogFolder);
            }

            // Set log file path
            LogFilePath = LogFolder + FILENAME_LSTATUS;

            // m_bInited is set only after LogFilePath is assigned, so WriteLog never sees an
            // initialised state with an empty path.
            m_bInited = true;
        }

        // Utility functions
        #region Utility Functions

        /// <summary>
        /// Returns the calling class and method name
        /// </summary>
        /// <returns>Class and method name of the caller</returns>
        public static String MFNAMECLASS()
        {
            // With logging disabled the stack walk is skipped and an empty name is returned.
            if (m_bLogDestination == LOG_DISABLE)
                return "";

            StackTrace StackTc = new StackTrace();
            // Frame 1 is the direct caller of this method, so it must be called from the method
            // whose name is wanted and not through a helper.
            String Sourcefileclass = StackTc.GetFrame(1).GetMethod().ReflectedType.Name;
            return Sourcefileclass + "::" + StackTc.GetFrame(1).GetMethod().Name;
        }

        public static void Write(String strMainClassName, byte bVerbosity, Exception exc)
        {
            // Levels below 3 log the full stack trace and target site, while levels 3 and above
            // log only type and message to keep busy logs short.
            if (bVerbosity < 3)
                Write(strMainClassName, bVerbosity, String.Format("Exception: {0} Msg: {1} StackTrace: {2} TargetSite: {3}",
                                                    exc.GetType(), exc.Message, exc.StackTrace, exc.TargetSite));
            else
                Write(strMainClassName, bVerbosity, String.Format("Exception:{0} Msg: {1}", exc.GetType(), exc.Message));
        }

        public static void Write(String strMainClassName, byte bVerbosity, String strLogTextMessage)
        {
            String strIndent = "";

            if (m_bLogDestination == LOG_DISABLE)
                return;

            // Only messages at or below the configured verbosity are written; with the default of
            // 0 only level-0 messages appear.
            if (bVerbosity <= BLogVerbosity)
            {

                // Init runs lazily on the first message that will really be written, so filtered
                // messages never create the log folders.
                if (m_bInited == false)
                    Init();

                // Indent the message by its verbosity level
                if (bVerbosity != 0)
                {
                    int iLevel;
                    // Level 1 gets no indent and level n gets n-1 copies of "--", so level 3 is
                    // indented "----".
                    for (iLevel = 0; iLevel < bVerbosity - 1; iLevel++)
                        strIndent += LOGINDENT;
                }

                // WriteLine
                String strMessage;
                strMessage = String.Format(@" --[{0}]-{1}", strMainClassName, strIndent + strLogTextMessage);

                // Really important, use UniversalTime instead of local
                DateTime t = DateTime.UtcNow;
                // DateTime with the "{0}" format uses the current culture, so the stamp layout
                // varies with the machine's regional settings even though the time is UTC.
                String strTime = String.Format("{0}", t);
                
                // Write:
                if (m_bLogDestination == LOG_TOFILE)
                    WriteLog(bVerbosity, strTime, strMessage);
            }
        }

        public static void WriteBuffer(String strMainClassName, byte bVerbosity, String strTitle, Byte[] bBuffer, int iOffset, int ibBufferSize)
        {
            int przk;

            // Indent by verbosity level
            String strIndent = "";

            // Bytes shown on each dump line
            int iBytesPerLine = 16;

            // Length of the blank lead of the dump lines
            int iLeadLen = 5;

            if (m_bLogDestination == LOG_DISABLE)
                return;

            if (bBuffer == null)
                return;

            // If output is > verbosity level, generates no output
            if (bVerbosity > BLogVerbosity)
                return;

            if (m_bInited == false)
                Init();

            if (bVerbosity != 0)
            {
                for (przk = 0; przk < bVerbosity - 1; przk++)
                    strIndent += LOGINDENT;
            }

            DateTime t = DateTime.UtcNow;
            String strTime = String.Format("{0}", t);

            // hex part and visible char part of a dump line
            String strHexData = "";
            String strCharData = "";

            // Dump lines pass five spaces in place of the time stamp, so they sit indented under
            // the title line.
            String strLead = "";
            for (przk = 0; przk < iLeadLen; przk++)
                strLead += " ";

            Encoding utf8 = new UTF8Encoding();

            // Title line
            strTitle = String.Format("{0}[#{1}] Data:", strTitle, ibBufferSize);
            // The title carries the byte count, for example "Rx[#20] Data:", so a truncated dump
            // can be recognised.
            String strMessage = String.Format(@" --[{0}]-{1}", strMainClassName, strIndent + strTitle);
            if (m_bLogDestination == LOG_TOFILE)
                WriteLog(bVerbosity, strTime, strMessage);

            String strSeparator = "  ";

            // The loop reads from iOffset up to iOffset+ibBufferSize-1; the caller must keep that
            // range inside bBuffer or indexing throws.
            for (przk = 0; przk < ibBufferSize; przk++)
            {
                //  Place the number on specif string
                String strCurrNum = String.Format("{0:x2}", bBuffer[przk + iOffset]);

                String strCurrChar;
                // Bytes 32 to 127 are shown as their character and everything else as a dot, so
                // each byte adds exactly one character to the text column.
                if ((bBuffer[przk + iOffset] >= 32) && (bBuffer[przk + iOffset] <= 127))
                {
                    //  This is a simple visible char, so just incorporate into the string to log
                    strCurrChar = String.Format("{0}", utf8.GetString(bBuffer, przk + iOffset, 1));
                }
                else
                {
                    strCurrChar = ".";
                }

                strHexData = strHexData + strCurrNum + " ";
                strCharData += strCurrChar;

                // send full line and clear
                if (strCharData.Length == iBytesPerLine)
                {
                    if (m_bLogDestination == LOG_TOFILE)
                        WriteLog(bVerbosity, strLead, strHexData + strSeparator + strCharData);

                    strHexData = "";
                    strCharData = "";
                }
            }

            // Send last line
            if (strHexData.Length > 0)
            {
                // Align visible chars with the full lines
                for (przk = strCharData.Length; przk < iBytesPerLine; przk++)
                    strSeparator += "   ";

                if (m_bLogDestination == LOG_TOFILE)
                    WriteLog(bVerbosity, strLead, strHexData + strSeparator + strCharData);
            }
        }

        // This one writes the line to the log file
        static private void WriteLog(byte bVerbosity, String strTime, String strMessage)
        {
            if (m_bLogDestination == LOG_DISABLE)
                return;

            // WriteLog never calls Init itself; a message reaching it before initialisation is
            // dropped silently.
            if (m_bInited == false)
                return;

            lock (m_objLock)
            {
                // Rotation, creation and append all run under m_objLock, so two threads can never
                // both rename the file or both create a new one.
                try
                {
                    if (File.Exists(LogFilePath))
                    {
                        // About File Size --------
                        FileInfo IfLogFileInfo = new FileInfo(LogFilePath);

                        // If file size is bigger than we want to log, then move it away and start a new one
                        if (IfLogFileInfo.Length >= MAXLOGFILESIZE)
                        {
                            DateTime TimeNow = DateTime.UtcNow;
                            // The rotated name has the form folder\yyyyMMdd_HHmmss_comm.log, for
                            // example Log\20240102_030405_comm.log, so a second rotation within the
                            // same UTC second gives the same name again.
                            String strOldLogFile = String.Format(@"{0}\{1:yyyyMMdd_HHmmss}_{2}", LogFolder, TimeNow, FILENAME_LSTATUS);
                            // After the move no file exists at LogFilePath, so the next step opens a
                            // fresh file that starts with the "New log file opened" line.
                            File.Move(LogFilePath, strOldLogFile);
                        }
                        // About File Size -------- out
                    }

                    // Manually we need to know about creating this file
                    if (File.Exists(LogFilePath) == false)
                    {
                        using (StreamWriter swNew = File.CreateText(LogFilePath))
                        {
                            swNew.WriteLine(strTime + " -- New log file opened");
                        }
                    }

                    // Write to file
                    // A failing rotation, creation or append is swallowed so logging never throws
                    // into the caller.
                    using (StreamWriter sw = File.AppendText(LogFilePath))
                    {
                        sw.WriteLine(strTime + strMessage);
                    }
                }
                catch (Exception)
                {
                    // Exception Handling
                }
            }
        }

        #endregion Utitlity Functions
    }
}
