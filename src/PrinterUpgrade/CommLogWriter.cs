/*
 * Collects log entries from any thread into one shared queue and writes them out on a single
 * background writer. EnqueueRecord and LogException add one text record, and
 * EnqueueFormattedRecord adds a header followed by hex/text dump lines. WriterLoop takes the whole
 * queue at each pass, splits it by record type and hands each group to its writer, then waits for
 * the poll interval or the stop signal. Producers and the writer share the queue through an
 * integer flag claimed with Interlocked.CompareExchange, and StopWriterThread signals stopEvent
 * and then waits on stoppedEvent. Level and depth settings are checked before anything is queued.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;

namespace PrinterUpgrade
{
    internal static partial class CommLogWriter
    {
        public static string LogDirectory
        {
            get => logDirectory;
            set => logDirectory = value;
        }
        public static string LogPath
        {
            get => logPath;
            set => logPath = value;
        }
        public static byte LogLevel
        {
            get => logLevel;
            set => logLevel = value;
        }
        public static byte MaxLogDepth
        {
            get => maxLogDepth;
            set => maxLogDepth = value;
        }
        /// <summary>
        /// Stored internally in bytes, so setting 5 keeps 5 * 1048576 = 5242880 and reading it back
        /// divides to 5. Values above 2047 overflow int when multiplied.
        /// </summary>
        public static int MaxFileSizeMB
        {
            get => maxFileSizeBytes / 1048576;
            set => maxFileSizeBytes = value * 1048576;
        }
        public const string LogFileName = "comm.log";
        public const string ArchiveFileName = "comm.lob";
        private static List<RecordBase> queue;
        /// <summary>
        /// Spin flag that guards queue: FileCleaner.ProbeZero means free and FileCleaner.ProbeOne
        /// means held. Every holder writes ProbeZero back after its single list operation.
        /// </summary>
        private static int queueLock;

        private static System.Threading.Thread writerThread;

        private static System.Threading.EventWaitHandle stopEvent;

        private static System.Threading.EventWaitHandle stoppedEvent;


        private static byte logLevel;
        private static byte maxLogDepth;
        private static int maxFileSizeBytes;

        private static object syncRoot;

        private static bool writerStarted;

        private static System.Environment.SpecialFolder baseFolder;
        private static string logDirectory;
        private static string logPath;
        /// <summary>
        /// Keeps setting stopEvent and waiting up to three poll intervals on stoppedEvent until the
        /// writer thread is no longer alive. This covers a writer that is still inside a file write
        /// when the first signal arrives.
        /// </summary>
        public static void StopWriterThread()
        {
            if (writerThread != null)
            {
                try
                {
                    while (writerThread.IsAlive)
                    {
                        stopEvent.Set();
                        stoppedEvent.WaitOne(FileCleaner.PollIntervalMs * 3);
                    }
                }
                catch (System.Exception)
                {
                }
                try
                {
                    writerThread = null;
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// Runs on the writer thread until stopEvent is set, and stoppedEvent is signalled only
        /// when the outer loop ends. Each pass takes the queued records, writes them grouped by
        /// type, and then idles for about FileCleaner.PollIntervalMs.
        /// </summary>
        private static void WriterLoop()
        {
            int i = FileCleaner.PollIntervalMs;

            List<RecordBase> lstItem = new List<RecordBase>();

            List<TitledRecord> lstItem1 = new List<TitledRecord>();
            List<BinaryRecord> lstItem2 = new List<BinaryRecord>();

            while (true)
            {
                // The count is read without holding the flag. A record added just after this check
                // is picked up on the next pass.
                if (queue.Count > 0)
                {
                    System.Threading.SpinWait.SpinUntil(TryLockForDrain);
                    lstItem.AddRange(queue.ToArray());
                    // The old list is swapped for a new one while the flag is held, so producers
                    // never add to the list being written. The flag is released before any file
                    // I/O so enqueuers wait only for the copy.
                    queue = new List<RecordBase>();

                    System.Threading.Interlocked.Exchange(ref queueLock, FileCleaner.ProbeZero);

                    foreach (var item in lstItem)
                    {
                        // Matches the exact runtime type, so a record of any other type, including
                        // a subclass, is dropped from this batch without being written.
                        if (item.GetType() == typeof(TitledRecord))
                        {
                            lstItem1.Add(item as TitledRecord);
                        }
                        else if (item.GetType() == typeof(BinaryRecord))
                        {
                            lstItem2.Add(item as BinaryRecord);
                        }
                    }

                    if (lstItem1.Count > 0)
                    {
                        WriteTitledRecords(lstItem1.ToArray());
                        lstItem1 = new System.Collections.Generic.List<TitledRecord>();
                    }

                    if (lstItem2.Count > 0)
                    {
                        WriteBinaryRecords(lstItem2.ToArray());
                    }

                    lstItem2 = new System.Collections.Generic.List<BinaryRecord>();

                    lstItem = new List<RecordBase>();
                }

                if (stopEvent.WaitOne(1))
                {
                    break;
                }

                var start = System.DateTime.Now;

                // Sleeps in 25 ms steps and measures elapsed wall-clock time, so a stop request is
                // seen within about 25 ms rather than after the full interval. For example, a 1000
                // ms interval takes about 40 steps.
                while (!stopEvent.WaitOne(1))
                {
                    try
                    {
                        System.Threading.Thread.Sleep(25);
                    }
                    catch (System.Exception)
                    {
                    }

                    var end = System.DateTime.Now;

                    var time = end.Subtract(start);

                    if (time.TotalMilliseconds >= i)
                    {
                        break;
                    }
                }
            }

            stoppedEvent.Set();
        }

        /// <summary>
        /// Both the type name and the method name come from frame 1 of a stack trace taken at the call.
        /// When logging is disabled, the result is only "." followed by the method name.
        /// </summary>
        public static string GetCallerMethodName()
        {
            string str = "";
            System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();
            if (logLevel != FileCleaner.DisabledFlag)
            {
                int managedThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
                string name = trace.GetFrame(1).GetMethod().ReflectedType.Name;
                str = str + "Th@" + managedThreadId.ToString() + " Trace: " + name;
            }
            return string.Concat(str, ".", trace.GetFrame(1).GetMethod().Name);
        }

        /// <summary>
        /// When c is at least FileCleaner.WaitingState, only the exception type and message are
        /// logged. Lower values also include the stack trace and target site.
        /// </summary>
        public static void LogException(string b, byte c, System.Exception e)
        {
            if (c >= FileCleaner.WaitingState)
            {
                EnqueueRecord(b, c, "TraceLog trace exception: " + (e.GetType().FullName + ", " + e.Message));
                return;
            }
            EnqueueRecord(b, c, "[" + e.GetType().FullName + "]: " + string.Format("{0}\r\n{1}\r\nTarget \r\n{2}\r\n", new object[]
            {
                e.Message,
                e.StackTrace,
                e.TargetSite
            }));
        }

        /// <summary>
        /// Drops the entry when logging is disabled or when c is deeper than maxLogDepth. A record
        /// is queued only when logLevel equals FileCleaner.EnabledFlag.
        /// </summary>
        public static void EnqueueRecord(string b, byte c, string e)
        {
            string string_ = "";
            if (logLevel == FileCleaner.DisabledFlag)
            {
                return;
            }
            if (c > maxLogDepth)
            {
                return;
            }
            if (!writerStarted)
            {
                StartWriterThread();
            }
            // The indent is repeated c - 1 times, so c = 3 adds two copies. Because the byte is
            // promoted to int, c = 0 gives -1 and adds none.
            for (int i = 0; i < (int)(c - 1); i++)
            {
                string_ += FileCleaner.LogFileName;
            }
            string message = string.Format(UiHelpers.DecodeString(null, 6, 1108682568), b, string_ + e);
            System.DateTime now = System.DateTime.Now;
            if (logLevel != FileCleaner.EnabledFlag)
            {
                return;
            }
            // Text gets the current time formatted through FileCleaner.ResourceNameSecondary,
            // which is the same value the dump method calls fileName.
            TitledRecord item = new TitledRecord
            {
                Kind = c,
                Text = string.Format(FileCleaner.ResourceNameSecondary, now),
                Title = message
            };

            System.Threading.SpinWait.SpinUntil(TryLockForRecord);
            queue.Add(item);
            System.Threading.Interlocked.Exchange(ref queueLock, FileCleaner.ProbeZero);
        }

        /// <summary>
        /// Queues a header record for bytes f[m] through f[m + n - 1] and then dump lines, all
        /// sharing one Kind and one Text. The caller must make sure m + n is within f, since every
        /// index is f[i + m].
        /// </summary>
        public static void EnqueueFormattedRecord(string b, byte c, string e, byte[] f, int m, int n)
        {
            string string_ = "";
            int lineLength = 16;
            if (logLevel == FileCleaner.DisabledFlag)
            {
                return;
            }
            if (f == null)
            {
                return;
            }
            if (c > maxLogDepth)
            {
                return;
            }
            if (!writerStarted)
            {
                StartWriterThread();
            }
            for (int i = 0; i < (int)(c - 1); i++)
            {
                string_ += FileCleaner.LogFileName;
            }
            string fileName = string.Format(FileCleaner.ResourceNameSecondary, System.DateTime.Now);
            string hexPart = ConsoleManager.DecodeText(1057311295, 6, b);
            string textPart = ConsoleManager.DecodeText(1057311281, 8, null);
            UTF8Encoding encoding = new UTF8Encoding();
            e = string.Format(ConsoleManager.DecodeTextWide(689606674, 3, 10L), e, n);
            string message = string.Format(UiHelpers.DecodeString(null, 8, 1108682566), b, string_ + e);
            TitledRecord item = new TitledRecord
            {
                Kind = c,
                Text = fileName,
                Title = message
            };
            System.Threading.SpinWait.SpinUntil(TryLockForHeader);
            queue.Add(item);
            System.Threading.Interlocked.Exchange(ref queueLock, FileCleaner.ProbeZero);

            string separator = BlackmarkAutosetTag.DecryptString(4L, 1070618348, 4, 14);
            // For each byte, a hex piece plus a spacer goes to hexPart and a text piece goes to
            // textPart. Bytes below 32 or above 127 get a substitute piece, and the others are
            // decoded as one UTF-8 byte.
            for (int i = 0; i < n; i++)
            {
                string hex = string.Format(SetDateTimeTag.DecodeString(null, 2, 40861073, null), f[i + m]);
                string text;
                if (f[i + m] < 32 || f[i + m] > 127)
                {
                    text = BlackmarkAutosetTag.DecryptString(2L, 1070620058, 1, m);
                }
                else
                {
                    text = string.Format(TelveBex.App.DecryptString(1, 'á', n, 1812920215), encoding.GetString(f, i + m, 1));
                }
                hexPart = string.Concat(hexPart, hex, ConsoleManager.DecodeText(1057310967, 6, b));
                textPart += text;
                // A line is queued as soon as textPart reaches 16 characters, and both parts then
                // start over. Each line takes the flag separately, so the writer may drain between
                // lines of one dump.
                if (textPart.Length == lineLength)
                {
                    TitledRecord line = new TitledRecord
                    {
                        Kind = c,
                        Text = fileName,
                        Title = string.Concat(hexPart, separator, textPart)
                    };
                    System.Threading.SpinWait.SpinUntil(TryLockForLine);
                    queue.Add(line);
                    System.Threading.Interlocked.Exchange(ref queueLock, FileCleaner.ProbeZero);
                    hexPart = ConsoleManager.DecodeText(1057311293, 4, null);
                    textPart = "";
                }
            }
            if (hexPart.Length > 0)
            {
                // Adds one padding piece to the separator for each character textPart is short of
                // 16. For example, with one character per byte, n = 20 leaves 4 in the last line
                // and adds 12 pieces.
                for (int i = textPart.Length; i < lineLength; i++)
                {
                    separator += SetDateTimeTag.DecodeLiteral(null, 8, 1553387890);
                }
                TitledRecord lastLine = new TitledRecord
                {
                    Kind = c,
                    Text = fileName,
                    Title = hexPart + separator + textPart
                };
                System.Threading.SpinWait.SpinUntil(TryLockForLastLine);
                queue.Add(lastLine);
                System.Threading.Interlocked.Exchange(ref queueLock, FileCleaner.ProbeZero);
            }
        }

        /// <summary>
        /// A binary record is written only when no file exists yet at record.Text, so a second
        /// record for the same path is skipped.
        /// </summary>
        private static void WriteBinaryRecords(BinaryRecord[] b)
        {
            foreach (BinaryRecord record in b)
            {
                if (!File.Exists(record.Text))
                {
                    File.WriteAllBytes(record.Text, record.Data);
                }
            }
        }

        private static bool TryLockQueue()
        {
            return Interlocked.CompareExchange(ref queueLock, FileCleaner.ProbeOne, FileCleaner.ProbeZero) == FileCleaner.ProbeZero;
        }

        /// <summary>
        /// Each enqueue site has its own predicate for SpinWait.SpinUntil. All of them attempt the
        /// same ProbeZero-to-ProbeOne claim on queueLock.
        /// </summary>
        private static bool TryLockForDrain()
        {
            return Interlocked.CompareExchange(ref queueLock, FileCleaner.ProbeOne, FileCleaner.ProbeZero) == FileCleaner.ProbeZero;
        }

        private static bool TryLockForRecord()
        {
            return Interlocked.CompareExchange(ref queueLock, FileCleaner.ProbeOne, FileCleaner.ProbeZero) == FileCleaner.ProbeZero;
        }

        private static bool TryLockForHeader()
        {
            return Interlocked.CompareExchange(ref queueLock, FileCleaner.ProbeOne, FileCleaner.ProbeZero) == FileCleaner.ProbeZero;
        }

        private static bool TryLockForLine()
        {
            return Interlocked.CompareExchange(ref queueLock, FileCleaner.ProbeOne, FileCleaner.ProbeZero) == FileCleaner.ProbeZero;
        }

        private static bool TryLockForLastLine()
        {
            return Interlocked.CompareExchange(ref queueLock, FileCleaner.ProbeOne, FileCleaner.ProbeZero) == FileCleaner.ProbeZero;
        }

        [System.Security.SecuritySafeCritical]
        static CommLogWriter()
        {
            SetDateTimeTag.InitializeResolverHook();
            // The queue starts null, and WriterLoop and every enqueue method dereference it, so it
            // must be assigned before any of them run.
            queue = null;
            queueLock = FileCleaner.ProbeZero;
            writerThread = null;
            // Both events are manual-reset, so once set they stay signalled. WriterLoop exits at
            // once while stopEvent remains set.
            stopEvent = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.ManualReset);
            stoppedEvent = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.ManualReset);
            // Logging starts enabled, with depth limited to FileCleaner.ResetState and the size
            // limit set to FileCleaner.BufferSize megabytes.
            logLevel = FileCleaner.EnabledFlag;
            maxLogDepth = FileCleaner.ResetState;
            maxFileSizeBytes = FileCleaner.BufferSize * 1048576;
            syncRoot = new object();
            writerStarted = false;
            baseFolder = System.Environment.SpecialFolder.Personal;
        }
    }
}
