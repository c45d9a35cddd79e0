/*
 * Collects log entries from any thread into a shared list guarded by a spin lock on queueLock, and
 * drains them to disk from one low-priority background thread. Log, LogData and LogException
 * filter by level and threshold, start the logger on first use, and queue TitledRecord lines.
 * WorkerLoop swaps the list out under the lock, sorts records by exact type, and hands them to
 * WriteRecords or WriteBinaryRecords. Start must run before the queue exists, since it creates
 * pendingRecords, resolves FilePath and ArchivePath, and launches the thread. Stop signals
 * stopEvent and waits on stoppedEvent, which the worker sets as it exits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security;
using System.Text;
using System.Threading;
using TelveBex;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using TelveBex.Views;
using XamlGeneratedNamespace;

namespace PrinterUpgrade
{
    /// <summary>
    /// Queues status messages and writes them to the status log from a background thread
    /// </summary>
    internal static class StatusLogger
    {
        public const string LogFileName = "status.log";
        public const string LogBackupFileName = "status.lob";

        /// <summary>
        /// Shared queue filled by the Log methods and replaced wholesale by WorkerLoop. It stays
        /// null until Start creates it, so it is only touched while queueLock is held.
        /// </summary>
        private static List<RecordBase> pendingRecords;
        /// <summary>
        /// Spin-lock word: a thread owns the lock once CompareExchange swaps in ProbeOne while the
        /// old value was ProbeZero, and it releases the lock by writing ProbeZero back.
        /// </summary>
        private static int queueLock;
        private static Thread workerThread;
        /// <summary>
        /// Manual-reset events: stopEvent asks WorkerLoop to exit and stays set until reset, and
        /// stoppedEvent is set by the worker as its last step so Stop can wait on it.
        /// </summary>
        private static EventWaitHandle stopEvent;
        private static EventWaitHandle stoppedEvent;
        private static byte level;
        /// <summary>
        /// Entries whose severity is greater than this value are dropped, so a severity of 0 always
        /// passes.
        /// </summary>
        private static byte threshold;
        /// <summary>
        /// Rotation limit in bytes; WriteRecords compares the log file's length against it.
        /// </summary>
        private static int maxSizeBytes;
        /// <summary>
        /// Only used to serialize the default path setup in Start.
        /// </summary>
        private static object syncRoot;
        /// <summary>
        /// Once true, Log and LogData skip calling Start.
        /// </summary>
        private static bool started;
        private static Environment.SpecialFolder baseFolder;
        private static string filePath;
        private static string archivePath;

        public static string FilePath { get { return filePath; } set { filePath = value; } }

        public static string ArchivePath { get { return archivePath; } set { archivePath = value; } }

        public static byte Level { get { return level; } set { level = value; } }

        public static byte Threshold { get { return threshold; } set { threshold = value; } }

        /// <summary>
        /// ArchivePath is recomputed from the FilePath passed here, so assigning the FilePath
        /// property directly leaves ArchivePath unchanged.
        /// </summary>
        public static void SetFilePath(string path)
        {
            FilePath = path;
            ArchivePath = Cell.Concat<string, string>(FilePath, GeneratedInternalTypeHelper.DecodeString(2, 1734060715, null), 938, 935);
        }

        public static int MaxSizeMb
        {
            // Integer division truncates: 3,500,000 bytes reads back as 3.
            get { return maxSizeBytes / 1048576; }
            // The result is an int, so only values up to 2047 fit; 2048 * 1048576 is 2^31 and
            // wraps in unchecked arithmetic.
            set { maxSizeBytes = value * 1048576; }
        }

        /// <summary>
        /// Creates the log folder if needed and starts the writer thread
        /// </summary>
        public static void Start()
        {
            // Start does nothing while logging is disabled or after a successful start, so
            // repeated calls from Log are cheap.
            if (level == FileCleaner.DisabledFlag) return;
            if (started) return;
            // The default location is built only when no path was set beforehand; a path assigned
            // before Start is kept as is.
            if (FilePath == null || GeneratedInternalTypeHelper.GetStringLength<string>(FilePath, 'ƈ', 'ƕ') == 0)
            {
                object lockObject = null;
                bool lockTaken = false;
                try
                {
                    App.EnterLock<object>(lockObject = syncRoot, ref lockTaken, 732, 733);
                    // Builds the path one segment at a time from the Personal folder, making each
                    // directory before the next segment is appended so that the whole chain
                    // exists.
                    FilePath = UiHelpers.GetFolderPath(baseFolder, 926, 'Ύ');
                    FilePath = Cell.Concat<string, string>(FilePath, FileCleaner.FirstPathTemplate, 996, 1001);
                    BlackmarkAutosetTag.EnsureDirectory<string>(FilePath, 372, 348);
                    FilePath = Cell.Concat<string, string>(FilePath, FileCleaner.SecondPathTemplate, 347, 342);
                    BlackmarkAutosetTag.EnsureDirectory<string>(FilePath, 692, 668);
                    FilePath = Cell.Concat<string, string>(FilePath, FileCleaner.ThirdPathTemplate, 658, 671);
                    BlackmarkAutosetTag.EnsureDirectory<string>(FilePath, 317, 277);
                }
                finally
                {
                    if (lockTaken) SetDateTimeTag.ExitMonitor<object>(lockObject, 860, 796);
                }
            }
            // Runs for both a preset and a default FilePath, so ArchivePath always matches the
            // final FilePath.
            SetFilePath(FilePath);
            if (pendingRecords == null)
            {
                // Takes the queue lock before creating the list. The lock is held across the
                // thread start below and released at the ExchangeValue after it.
                SpinWait.SpinUntil(() => SetDateTimeTag.CompareExchangeValue(ref queueLock, FileCleaner.ProbeOne, FileCleaner.ProbeZero, 'ŵ', 'ŉ') == FileCleaner.ProbeZero);
                pendingRecords = new List<RecordBase>();
                // Clears a stop request left by an earlier Stop so the new worker does not exit at
                // once.
                BlackmarkAutosetTag.ResetWaitHandle<EventWaitHandle>(stopEvent, 613, 527);
            }
            // Reset before the thread starts, so a later Stop waits for this worker rather than
            // seeing the previous worker's signal.
            BlackmarkAutosetTag.ResetWaitHandle<EventWaitHandle>(stoppedEvent, 543, 629);
            workerThread = new Thread(new ThreadStart(WorkerLoop));
            // A background thread does not keep the process alive at exit; lowest priority keeps
            // disk writes from competing with the UI.
            BlackmarkAutosetTag.SetIsBackground<Thread>(workerThread, true, 497, 460);
            UiHelpers.SetPriority<Thread>(workerThread, ThreadPriority.Lowest, '\u0331', '\u0379');
            SetDateTimeTag.StartThread<Thread>(workerThread, 'φ', 'Ϛ');
            Cell.ExchangeValue(ref queueLock, FileCleaner.ProbeZero, 399, 'ǵ');
            // Must be set before the Log calls below; otherwise each Log would see started as
            // false and call Start again.
            started = true;
            Log(ConsoleManager.DecodeText(1057311288, 1, null), FileCleaner.RunningState, App.DecryptString(1, '\n', 8, 1812920904));
            Log(ConsoleManager.DecodeText(1057311294, 7, null), FileCleaner.RunningState, App.DecryptString(7, 'I', 6, 1812920954));
            Log(ConsoleManager.DecodeText(1057311290, 3, null), FileCleaner.RunningState, App.DecryptString(0, ']', 1, 1812920905));
            Log(ConsoleManager.DecodeText(1057311281, 8, null), FileCleaner.RunningState, ConsoleManager.FormatMessage<string, object>(App.DecryptString(3, 'O', 3, 1812920969), UiHelpers.GetAssemblyLocation<Assembly>(BlackmarkAutosetTag.GetCurrentAssembly(36, 73), 902, 928), 'Ɔ', 'Ʊ'));
            Log(ConsoleManager.DecodeText(1057311290, 3, null), FileCleaner.RunningState, string.Format(ConsoleManager.DecodeText(1057309720, 3, null), (object)Assembly.GetExecutingAssembly().GetName().Version.ToString()));
            // 260 characters matches the classic Windows MAX_PATH. GetModuleFileName with a null
            // module handle returns the process executable's path, and a return of 0 signals
            // failure, in which case that entry is skipped.
            StringBuilder moduleName = new StringBuilder(260);
            if (Win32.GetModuleFileName(IntPtr.Zero, moduleName, moduleName.Capacity) != 0u)
            {
                Log(ConsoleManager.DecodeText(1057311288, 1, null), FileCleaner.RunningState, string.Format(App.DecryptString(2, 'n', 14, 1812920984), (object)Path.GetFullPath(moduleName.ToString())));
            }
            Log(ConsoleManager.DecodeText(1057311292, 5, null), FileCleaner.RunningState, string.Format(UiHelpers.DecodeString(null, 3, 1108682664), (object)MaxSizeMb));
        }

        /// <summary>
        /// Signals the writer thread to stop and waits for it
        /// </summary>
        public static void Stop()
        {
            // Stop waits at most three poll intervals for the worker to confirm. Any exception is
            // swallowed, and workerThread is cleared whether or not the thread finished.
            if (workerThread != null)
            {
                try
                {
                    if (BlackmarkAutosetTag.IsThreadAlive<Thread>(workerThread, 235, 159))
                    {
                        ConsoleManager.SignalHandle<EventWaitHandle>(stopEvent, 189, 'Û');
                        ConsoleManager.WaitForHandle<WaitHandle>(stoppedEvent, FileCleaner.PollIntervalMs * 3, 745, 'ʙ');
                    }
                }
                catch (Exception)
                {
                }
                workerThread = null;
            }
        }

        /// <summary>
        /// Deletes the log folder
        /// </summary>
        public static void DeleteLogFolder()
        {
            // Computes the folder from baseFolder plus one segment and deletes it recursively;
            // every failure, such as files still open, is swallowed.
            try
            {
                string folder = Cell.Concat<string, string>(UiHelpers.GetFolderPath(baseFolder, 842, '\u035A'), ConsoleManager.DecodeTextObject(1145120153, null, 0), 148, 153);
                if (App.IsValidDirectoryOrEmpty<string>(folder, 1020, 'ϰ'))
                {
                    Directory.Delete(folder, true);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writer thread: moves queued records to the log file until stopped
        /// </summary>
        private static void WorkerLoop()
        {
            int pollInterval = FileCleaner.PollIntervalMs;
            List<RecordBase> pending = new List<RecordBase>();
            List<TitledRecord> titled = new List<TitledRecord>();
            List<BinaryRecord> binary = new List<BinaryRecord>();
            // Each pass checks stopEvent with a 1 ms wait after writing what is queued, so the loop
            // ends within one pass of Stop and records queued before Stop are still written.
            while (true)
            {
                if (pendingRecords.Count > 0)
                {
                    // Holds the lock only long enough to copy the queue and install a fresh list.
                    // File I/O then runs without the lock, so producers never wait on disk writes.
                    SpinWait.SpinUntil(() => SetDateTimeTag.CompareExchangeValue(ref queueLock, FileCleaner.ProbeOne, FileCleaner.ProbeZero, 'Ī', 'Ė') == FileCleaner.ProbeZero);
                    pending.AddRange(pendingRecords.ToArray());
                    pendingRecords = new List<RecordBase>();
                    Cell.ExchangeValue(ref queueLock, FileCleaner.ProbeZero, 4, '~');
                    foreach (RecordBase record in pending)
                    {
                        // Records are matched by exact runtime type: subclasses of TitledRecord or
                        // BinaryRecord, and any other RecordBase, are dropped without being
                        // written.
                        if (GeneratedInternalTypeHelper.AreTypesEqual<Type, Type>(SetDateTimeTag.GetObjectType<object>(record, 821, '\u034B'), typeof(TitledRecord), 365, 'Ĕ'))
                        {
                            titled.Add((TitledRecord)(object)record);
                        }
                        else if (GeneratedInternalTypeHelper.AreTypesEqual<Type, Type>(SetDateTimeTag.GetObjectType<object>(record, 782, 'Ͱ'), typeof(BinaryRecord), 470, 'Ư'))
                        {
                            binary.Add((BinaryRecord)(object)record);
                        }
                    }
                    // Text records are written before binary attachments within one batch; each
                    // list is replaced after use so the next pass starts empty.
                    if (titled.Count > 0)
                    {
                        WriteRecords(titled.ToArray());
                        titled = new List<TitledRecord>();
                    }
                    if (binary.Count > 0)
                    {
                        WriteBinaryRecords(binary.ToArray());
                        binary = new List<BinaryRecord>();
                    }
                    pending = new List<RecordBase>();
                }
                if (ConsoleManager.WaitForHandle<WaitHandle>(stopEvent, 1, 758, 'ʆ')) break;
                // Waits out the poll interval in 25 ms sleeps, checking stopEvent before each one.
                // With a 1000 ms interval, a stop request is seen within about 25 ms instead of up
                // to a second.
                DateTime waitStart = SetDateTimeTag.GetTimestamp('Ϙ', 937);
                TimeSpan elapsed = default(TimeSpan);
                do
                {
                    if (ConsoleManager.WaitForHandle<WaitHandle>(stopEvent, 1, 821, '\u0345')) break;
                    try
                    {
                        Thread.Sleep(25);
                    }
                    catch (Exception)
                    {
                    }
                    elapsed = DateTime.Now.Subtract(waitStart);
                } while (elapsed.TotalMilliseconds < pollInterval);
            }
            // Always reached once the loop exits, so Stop's wait ends early instead of timing out.
            stoppedEvent.Set();
        }

        /// <summary>
        /// Returns the thread id and the calling method
        /// </summary>
        public static string GetCallerName()
        {
            // Returns the same text Log starts its indent with when logging is disabled, and skips
            // the stack work.
            if (level == FileCleaner.DisabledFlag)
            {
                return ConsoleManager.DecodeText(1057311289, 0, null);
            }
            string format = ConsoleManager.DecodeTextObject(1145120140, null, 2);
            int threadId = SetDateTimeTag.GetManagedThreadId<Thread>(BlackmarkAutosetTag.GetCurrentThread('ͽ', 818), '˺', '˅');
            string prefix = ConsoleManager.FormatMessage<string, object>(format, threadId.ToString(), 'Ƀ', 'ɴ');
            StackTrace stackTrace = new StackTrace();
            // Frame 1 of a trace taken at the call gives both the declaring type name and the method name;
            // the current thread's managed id forms the prefix.
            string typeName = SetDateTimeTag.GetReflectedType<MemberInfo>(SetDateTimeTag.GetFrameMethod<StackFrame>(SetDateTimeTag.GetStackFrame<StackTrace>(stackTrace, 1, 704, 641), 843, '\u032C'), '\u0013', 25).Name;
            return string.Concat(prefix, typeName, BlackmarkAutosetTag.DecryptString(12L, 1070620060, 7, 1), stackTrace.GetFrame(1).GetMethod().Name);
        }

        /// <summary>
        /// Logs an exception; detailed with stack trace below the waiting severity
        /// </summary>
        public static void LogException(string source, byte severity, Exception exception)
        {
            // At or above WaitingState only the exception's type and message are logged. Lower
            // severities also include the stack trace and target site.
            if (severity >= FileCleaner.WaitingState)
            {
                Log(source, severity, Cell.Format<string, object, object>(ConsoleManager.DecodeTextWide(689606747, 5, 15L), App.GetTypeFullName<Type>(GeneratedInternalTypeHelper.GetExceptionType<Exception>(exception, 255, 148), 754, 'ʏ'), SetDateTimeTag.GetExceptionMessage<Exception>(exception, 617, 569), '\u0093', 180));
                return;
            }
            Log(source, severity, string.Format(SetDateTimeTag.DecodeNameString(5, 782115607, null, typeof(UsbPrnPort.Entry)), App.GetTypeFullName<Type>(GeneratedInternalTypeHelper.GetExceptionType<Exception>(exception, 823, 860), 271, 'Ų'), exception.Message, exception.StackTrace, exception.TargetSite));
        }

        /// <summary>
        /// Queues a message for the log file
        /// </summary>
        public static void Log(string source, byte severity, string message)
        {
            string indent = ConsoleManager.DecodeText(1057311289, 0, null);
            // Entries are dropped when logging is disabled, when the severity exceeds the
            // threshold, when the uppercased message equals one of two fixed texts (unless
            // FeatureFlags.FlagTwelve is set), or when the message is empty.
            if (level == FileCleaner.DisabledFlag) return;
            if (severity > threshold) return;
            if (!FeatureFlags.FlagTwelve
                && (GeneratedInternalTypeHelper.CompareValues<string, string>(ConsoleManager.ToUpperString<string>(message, 600, 610), UiHelpers.DecodeString(null, 0, 1108682566), 'ð', 234) == 0
                    || GeneratedInternalTypeHelper.CompareValues<string, string>(ConsoleManager.ToUpperString<string>(message, 821, 783), ConsoleManager.DecodeTextWide(689606703, 4, 12L), 'Γ', 905) == 0))
            {
                return;
            }
            if (GeneratedInternalTypeHelper.GetStringLength<string>(message, 'ύ', 'ϐ') == 0) return;
            // The first accepted entry starts the logger lazily, so callers need not call Start
            // first.
            if (!started) Start();
            if (severity != 0)
            {
                // Indentation grows with severity: a severity of 3 appends FileCleaner.LogFileName
                // twice, and severities 0 and 1 add nothing.
                for (int i = 0; i < severity - 1; i++)
                {
                    indent = Cell.Concat<string, string>(indent, FileCleaner.LogFileName, 920, 917);
                }
            }
            string title = Cell.Format<string, object, object>(UiHelpers.DecodeString(null, 2, 1108682572), source, Cell.Concat<string, string>(indent, message, 783, 770), 'ĥ', 258);
            DateTime now = SetDateTimeTag.GetTimestamp('ɋ', 570);
            // Only the EnabledFlag level queues the entry; any other non-disabled level passes
            // every filter above but writes nothing.
            if (level == FileCleaner.EnabledFlag)
            {
                TitledRecord record = new TitledRecord();
                record.Kind = severity;
                // Text holds the formatted timestamp and Title the source and message;
                // WriteRecords joins them in that order on one line.
                record.Text = string.Format(FileCleaner.ResourceNameSecondary, (object)now);
                record.Title = title;
                SpinWait.SpinUntil(() => SetDateTimeTag.CompareExchangeValue(ref queueLock, FileCleaner.ProbeOne, FileCleaner.ProbeZero, 'į', 'ē') == FileCleaner.ProbeZero);
                pendingRecords.Add(record);
                Interlocked.Exchange(ref queueLock, FileCleaner.ProbeZero);
            }
        }

        /// <summary>
        /// Queues a hex dump of a byte range for the log file
        /// </summary>
        public static void LogData(string source, byte severity, string message, byte[] data, int offset, int count)
        {
            // Queues a header record, then one record per 16 bytes showing a hex column and a
            // character column. Unlike Log, the message is not checked for being empty.
            string indent = ConsoleManager.DecodeText(1057311294, 7, null);
            int bytesPerLine = 16;
            if (level == FileCleaner.DisabledFlag) return;
            // Bytes are read from data[offset] through data[offset + count - 1]; a range outside
            // the array throws IndexOutOfRangeException, and a count of zero or less queues only
            // the header.
            if (data == null) return;
            if (severity > threshold) return;
            if (!started) Start();
            if (severity != 0)
            {
                for (int i = 0; i < severity - 1; i++)
                {
                    indent = Cell.Concat<string, string>(indent, FileCleaner.LogFileName, 364, 353);
                }
            }
            DateTime now = SetDateTimeTag.GetTimestamp('ơ', 464);
            string timeText = ConsoleManager.FormatMessage<string, object>(FileCleaner.ResourceNameSecondary, (object)now, '!', '\u0016');
            string hexPart = ConsoleManager.DecodeText(1057311291, 2, null);
            string textPart = ConsoleManager.DecodeText(1057311281, 8, null);
            UTF8Encoding encoding = new UTF8Encoding();
            // The byte count is formatted into the header message before it is queued.
            message = Cell.Format<string, object, object>(ConsoleManager.DecodeTextWide(689606681, 8, 15L), message, (object)count, '\u0345', 866);
            TitledRecord header = new TitledRecord();
            header.Kind = severity;
            header.Text = timeText;
            header.Title = Cell.Format<string, object, object>(UiHelpers.DecodeString(null, 8, 1108682566), source, Cell.Concat<string, string>(indent, message, 696, 693), 'Æ', 225);
            // The lock is taken separately for the header and for each line, so entries from other
            // threads may fall between the lines of one dump.
            SpinWait.SpinUntil(() => SetDateTimeTag.CompareExchangeValue(ref queueLock, FileCleaner.ProbeOne, FileCleaner.ProbeZero, 'ʿ', 'ʃ') == FileCleaner.ProbeZero);
            pendingRecords.Add(header);
            Cell.ExchangeValue(ref queueLock, FileCleaner.ProbeZero, 666, 'ˠ');
            string separator = BlackmarkAutosetTag.DecryptString(4L, 1070618336, 8, count);
            for (int i = 0; i < count; i++)
            {
                byte value = data[i + offset];
                string hexText = ConsoleManager.FormatMessage<string, object>(SetDateTimeTag.DecodeString(null, 5, 40861078, null), (object)value, 'ʚ', 'ʭ');
                string charText;
                // Bytes below 32 or above 127 are replaced by a placeholder in the character
                // column; 127 itself is decoded as a character.
                if (value < 32 || value > 127)
                {
                    charText = BlackmarkAutosetTag.DecryptString(4L, 1070620062, 5, count);
                }
                else
                {
                    charText = ConsoleManager.FormatMessage<string, object>(App.DecryptString(4, 'Ä', 6, 1812920210), App.DecodeBytes<Encoding>(encoding, data, i + offset, 1, 'ǎ', 388), '´', '\u0083');
                }
                hexPart = ConsoleManager.ConcatStrings<string, string, string>(hexPart, hexText, ConsoleManager.DecodeText(1057310962, 3, message), 648, 'ʌ');
                textPart = Cell.Concat<string, string>(textPart, charText, 604, 593);
                // A line is flushed once textPart reaches 16 characters, and both columns are then
                // restarted for the next line.
                if (GeneratedInternalTypeHelper.GetStringLength<string>(textPart, 'ɕ', 'Ɉ') == bytesPerLine)
                {
                    TitledRecord line = new TitledRecord();
                    line.Kind = severity;
                    line.Text = timeText;
                    line.Title = ConsoleManager.ConcatStrings<string, string, string>(hexPart, separator, textPart, 201, 'Í');
                    SpinWait.SpinUntil(() => SetDateTimeTag.CompareExchangeValue(ref queueLock, FileCleaner.ProbeOne, FileCleaner.ProbeZero, 'ū', 'ŗ') == FileCleaner.ProbeZero);
                    pendingRecords.Add(line);
                    Cell.ExchangeValue(ref queueLock, FileCleaner.ProbeZero, 261, 'ſ');
                    hexPart = ConsoleManager.DecodeText(1057311292, 5, message);
                    textPart = ConsoleManager.DecodeText(1057311292, 5, source);
                }
            }
            // Emits the final partial line. Checking hexPart's length keeps a line from being
            // emitted when no bytes remain since the last flush.
            if (GeneratedInternalTypeHelper.GetStringLength<string>(hexPart, 'ə', 'Ʉ') > 0)
            {
                // Pads the separator once for each missing character so the text column lines up
                // with full lines: 20 bytes give one full line and a final line of 4, padded 12
                // times.
                for (int i = textPart.Length; i < bytesPerLine; i++)
                {
                    separator += SetDateTimeTag.DecodeLiteral(null, 7, 1553387901);
                }
                TitledRecord lastLine = new TitledRecord();
                lastLine.Kind = severity;
                lastLine.Text = timeText;
                lastLine.Title = hexPart + separator + textPart;
                SpinWait.SpinUntil(() => SetDateTimeTag.CompareExchangeValue(ref queueLock, FileCleaner.ProbeOne, FileCleaner.ProbeZero, '˾', '˂') == FileCleaner.ProbeZero);
                pendingRecords.Add(lastLine);
                Interlocked.Exchange(ref queueLock, FileCleaner.ProbeZero);
            }
        }

        /// <summary>
        /// Saves binary records that do not exist yet as files
        /// </summary>
        private static void WriteBinaryRecords(BinaryRecord[] records)
        {
            // record.Text is used as the target file path. An existing file is never overwritten,
            // so a second record with the same path is not saved.
            foreach (BinaryRecord record in records)
            {
                if (!App.FileExists<string>(record.Text, 'Ǵ', 391))
                {
                    BlackmarkAutosetTag.SaveBytesToFile<string>(record.Text, record.Data, 178, '\u008A');
                }
            }
        }

        /// <summary>
        /// Appends records to the log file, rotating it when it is too large
        /// </summary>
        private static void WriteRecords(TitledRecord[] records)
        {
            // One timestamp serves both the backup file name and the header of a new file within
            // this call.
            DateTime now = SetDateTimeTag.GetTimestamp('˞', 687);
            try
            {
                if (App.FileExists<string>(ArchivePath, 'ȯ', 604))
                {
                    FileInfo info = new FileInfo(ArchivePath);
                    // Rotation happens when the file length is at or above maxSizeBytes.
                    // FileCleaner.DeleteOldFiles runs on FilePath first, then the current file moves
                    // to a name built from FilePath and the formatted time.
                    if (App.GetFileLength<FileInfo>(info, 783, 878) >= maxSizeBytes)
                    {
                        FileCleaner.DeleteOldFiles(FilePath);
                        string backupPath = SetDateTimeTag.ConcatStrings<string, string, string, string>(FilePath, SetDateTimeTag.DecodeString(null, 8, 40858839, null), ConsoleManager.FormatMessage<string, object>(FileCleaner.ResourceNamePrimary, (object)now, 'Θ', 'ί'), SetDateTimeTag.DecodeString(null, 4, 40861084, null), 910, 907);
                        SetDateTimeTag.MoveFile<string, string>(ArchivePath, backupPath, 137, 213);
                    }
                }
                // After a rotation, or on first use, a new file is created holding only a timestamped
                // header line.
                if (!App.FileExists<string>(ArchivePath, '\u0308', 891))
                {
                    using (StreamWriter writer = GeneratedInternalTypeHelper.CreateStreamWriter<string>(ArchivePath, 'ˢ', 731))
                    {
                        string headerLine = ConsoleManager.FormatMessage<string, object>(FileCleaner.ResourceNameSecondary, (object)now, '\u0088', '¿');
                        GeneratedInternalTypeHelper.WriteValue<TextWriter, string>(writer, Cell.Concat<string, string>(headerLine, SetDateTimeTag.DecodeNameString(8, 782115660, null, typeof(BitSourceType.Entry)), 321, 332), 'ɑ', 557);
                    }
                }
                // Rotation, header creation and append are all in the try, so a failure drops
                // these records instead of ending the writer thread. Each record becomes one line
                // of its timestamp text followed by its title.
                using (StreamWriter writer = UiHelpers.OpenAppendWriter<string>(ArchivePath, 417, 418))
                {
                    foreach (TitledRecord record in records)
                    {
                        writer.WriteLine(string.Concat(record.Text, record.Title));
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        [SecuritySafeCritical]
        static StatusLogger()
        {
            // The resolver hook is set up before any other field. The logger then starts enabled,
            // with the queue null until Start, and the size limit is taken from
            // FileCleaner.BufferSize in megabytes.
            SetDateTimeTag.InitializeResolverHook();
            pendingRecords = null;
            queueLock = FileCleaner.ProbeZero;
            workerThread = null;
            stopEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
            stoppedEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
            level = FileCleaner.EnabledFlag;
            threshold = FileCleaner.ResetState;
            maxSizeBytes = FileCleaner.BufferSize * 1048576;
            syncRoot = new object();
            started = false;
            // Personal is the user's documents folder, the root for both the default log path and
            // DeleteLogFolder.
            baseFolder = Environment.SpecialFolder.Personal;
        }
    }
}
