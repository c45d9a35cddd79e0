/*
 * Starts the communication log's writer thread and appends its text records to the log file, as
 * StatusLogger does for the status log: the folder is made under the Personal folder on first use,
 * and a file that reached the size limit is moved aside before the next write.
 */
using System.IO;
using System.Threading;

namespace PrinterUpgrade
{
    internal static partial class CommLogWriter
    {
        private static void StartWriterThread()
        {
            lock (syncRoot)
            {
                if (writerStarted)
                    return;
                if (string.IsNullOrEmpty(logDirectory))
                {
                    logDirectory = System.Environment.GetFolderPath(baseFolder) + FileCleaner.FirstPathTemplate + FileCleaner.SecondPathTemplate + FileCleaner.ThirdPathTemplate;
                }
                Directory.CreateDirectory(logDirectory);
                logPath = Path.Combine(logDirectory, LogFileName);
                SpinWait.SpinUntil(TryLockQueue);
                queue = new System.Collections.Generic.List<RecordBase>();
                Interlocked.Exchange(ref queueLock, FileCleaner.ProbeZero);
                stopEvent.Reset();
                stoppedEvent.Reset();
                writerThread = new Thread(WriterLoop) { IsBackground = true, Priority = ThreadPriority.Lowest };
                writerThread.Start();
                writerStarted = true;
            }
        }

        private static void WriteTitledRecords(TitledRecord[] records)
        {
            try
            {
                if (File.Exists(logPath) && new FileInfo(logPath).Length >= maxFileSizeBytes)
                {
                    string archive = Path.Combine(logDirectory, ArchiveFileName);
                    File.Delete(archive);
                    File.Move(logPath, archive);
                }
                using (StreamWriter writer = File.AppendText(logPath))
                {
                    foreach (TitledRecord record in records)
                        writer.WriteLine(record.Text + record.Title);
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}
