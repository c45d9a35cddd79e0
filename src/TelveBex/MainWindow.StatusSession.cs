/*
 * Runs the code that executes when MainWindow's background printer jobs finish and starts the
 * status session. Each nested class holds one job's inputs and an Owner reference. Its DoWork
 * method passes Owner's shared comm layer, printer data and port settings by ref into a MainWindow
 * routine and stores that routine's return value in e.Result. Its completion method then closes
 * the wait dialog and reports or applies that result. PrintSession starts Owner's status thread
 * after setup succeeds, and PrintWaitContext runs small reads and status refreshes against Owner's
 * controls.
 */
using TelveBex.Models.StatusItems;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using TelveBex.Views;
using TelveBex.Windows;
using PrinterUpgrade;
using static TelveBex.ProtocollDataAvailable;
using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows;
using XamlGeneratedNamespace;

namespace TelveBex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Carries one printer command's inputs and output from RunPrintJob, which runs on the
        /// worker, to OnPrintJobCompleted, which runs after it.
        /// </summary>
        internal sealed class PrintJobState
        {
            public object[] ExtraArgs;
            /// <summary>
            /// ExtractPrinterCommand fills this through a ref argument, and the completion handler
            /// shows it only when it ends up as a string array.
            /// </summary>
            public object ResultObject;
            public uint PageCount;
            public uint PageLimit;
            public uint StepIndex;
            public WaitingWindow PrintWaitDialog;
            public MainWindow Owner;

            public void RunPrintJob(object sender, DoWorkEventArgs e)
            {
                // The wait dialog comes from the worker's argument rather than PrintWaitDialog,
                // and StepIndex is cast to int. The return value must be a bool, because
                // OnPrintJobCompleted casts e.Result to bool unchecked.
                e.Result = Owner.ExecutePrinterCommand(Owner.commLayer, ref Owner.printerData, PageCount, PageLimit, ref Owner.commPortSettings, ref ResultObject, (int)StepIndex, (WaitingWindow)e.Argument, ExtraArgs);
            }

            public void OnPrintJobCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                // The dialog is closed first on every path, so it is gone before any message box
                // opens.
                PrintWaitDialog.Close();
                bool succeeded = (bool)e.Result;
                if (!succeeded)
                {
                    CustomMessageBox.ShowOK(UiHelpers.DecodeString(null, 3, 1108680994), UiHelpers.DecodeString(null, 8, 1108682873), MessageBoxImage.Hand);
                    return;
                }
                // A null result or one of any other type means the command had nothing to report,
                // so success stays silent.
                if (ResultObject == null || ResultObject.GetType() != typeof(string[]))
                {
                    return;
                }
                // The text starts from a decoded prefix, and a decoded separator goes before each
                // line. For two lines the result is prefix, separator, line one, separator, line
                // two.
                string message = ConsoleManager.DecodeText(1057311295, 6, null);
                string[] lines = (string[])ResultObject;
                for (int i = 0; i < lines.Length; i++)
                {
                    message = message + UiHelpers.DecodeString(null, 4, 1108684481) + lines[i];
                }
                // An empty array leaves only the prefix, so a box appears only if that prefix has
                // text.
                if (message.Length > 0)
                {
                    CustomMessageBox.ShowOK(message, BlackmarkAutosetTag.DecryptString(0L, 1070618223, 0, 6), MessageBoxImage.Asterisk);
                }
            }
        }

        private sealed class PrintSession
        {
            public WaitingWindow SetupWaitDialog;
            public MainWindow Owner;

            /// <summary>
            /// On failure this shows an error and leaves no session running. On success it starts
            /// the status thread once and switches the window into session mode.
            /// </summary>
            public void SetupThreads(object sender, RunWorkerCompletedEventArgs e)
            {
                SetupWaitDialog.Close();
                bool succeeded = (bool)e.Result;
                if (!succeeded)
                {
                    CustomMessageBox.ShowOK(ConsoleManager.DecodeText(1057310478, 3, null), UiHelpers.DecodeString(null, 3, 1108682866), MessageBoxImage.Hand);
                    return;
                }
                // A non-null workerThread means a session is already running, so a later success
                // starts no second thread and does not touch the UI again.
                if (Owner.workerThread != null)
                {
                    return;
                }
                Owner.workerThread = new Thread(new ThreadStart(Owner.RunPrintSequence));
                // The thread is a background thread, so it does not keep the process alive after
                // the window closes.
                Owner.workerThread.IsBackground = true;
                Owner.workerThread.Name = ConsoleManager.DecodeTextObject(1145119632, null, 5);
                // Both events are reset before Start, so the new thread begins with both signals
                // cleared rather than left set from an earlier run.
                Owner.startEvent.Reset();
                Owner.doneEvent.Reset();
                Owner.workerThread.Start();
                Owner.statusItemPanel.IsEnabled = true;
                Owner.startPrintJobButton.Content = SetDateTimeTag.DecodeNameString(5, 782115112, null, typeof(UpgradeHeader));
                // From here, tab six and the other controls are disabled, the minimize buttons are
                // hidden, scrolling is off and the session indicator is shown.
                Owner.UpdateTabAvailability(false, Owner.TabItemSix);
                Owner.SetControlsEnabled(false, true);
                Owner.SetMinimizeButtonsVisible(false);
                Owner.ContentScroller.IsEnabled = false;
                Owner.printJobStatusText.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// ReadRangeValue and ReadRangeMax write ProgressValue, so the caller reads it after they
        /// run. The refresh methods pass StatusBytes to the status panel.
        /// </summary>
        private sealed class PrintWaitContext
        {
            public byte[] StatusBytes;
            public int ProgressValue;
            public bool? GenStatus;
            public bool? ExtStatus;
            public MainWindow Owner;

            public void ReadRangeValue()
            {
                ProgressValue = (int)Owner.printJobSlider.Value;
            }

            public void RefreshGenStatus()
            {
                Owner.statusItemPanel.RefreshStatusGen(StatusBytes);
            }

            public void RefreshExtStatus()
            {
                Owner.statusItemPanel.RefreshStatusExt(StatusBytes);
            }

            public void UpdateStatusInfo()
            {
                // Only an explicit false fails the summary, and null counts as not failed.
                // GenStatus null with ExtStatus true gives true, while either one false gives
                // false.
                if (GenStatus == false || ExtStatus == false)
                {
                    Owner.statusItemPanel.RefreshStatusInfo(new bool?(false));
                    return;
                }
                Owner.statusItemPanel.RefreshStatusInfo(new bool?(true));
            }

            public void ReadRangeMax()
            {
                ProgressValue = (int)Owner.printJobSlider.Value;
            }
        }

        private sealed class BlackmarkPrintWorker
        {
            public int PrintMode;
            public int CopyCount;
            public WaitingWindow WaitDialog;
            public MainWindow Owner;

            public void RunBlackmarkPrint(object sender, DoWorkEventArgs e)
            {
                // The result is either a bool or a PrinterSetException, and OnBlackmarkCompleted
                // handles each type in its own check.
                e.Result = Owner.ReadBlackmarkPicture(Owner.commLayer, ref Owner.commPortSettings, PrintMode, CopyCount, (WaitingWindow)e.Argument);
            }

            public void OnBlackmarkCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                // e.Result is read without a null check, so ReadBlackmarkPicture must always
                // return a value.
                if (e.Result.GetType() == typeof(bool))
                {
                    bool succeeded = (bool)e.Result;
                    if (succeeded)
                    {
                        // On success this shows the new blackmark data and resets the zoom to 1.
                        // It also unchecks the tools button and reruns the scan-preview handler
                        // with null arguments before moving the window and closing the dialog.
                        Owner.RefreshPrinterState(Owner.printerData, PrinterDataTypeAvailable.DTYPE_BMARKINT);
                        Owner.scaleSlider.Value = 1d;
                        Owner.ToolsButton.IsChecked = false;
                        Owner.ToolsButton.Refresh(true);
                        Owner.OnScanPreviewMouseUp(null, null);
                        Owner.PositionWindow();
                        WaitDialog.Close();
                        // A missing top position still counts as success, but it adds an
                        // informational notice.
                        if (!Owner.printerData.BlackmarkIntData.BlackmarkTopPos.HasValue)
                        {
                            CustomMessageBox.ShowOK(SetDateTimeTag.DecodeLiteral(null, 2, 1553391593), GeneratedInternalTypeHelper.DecodeString(2, 1734060343, null), MessageBoxImage.Asterisk);
                        }
                        if (FeatureFlags.FlagFour)
                        {
                            CustomMessageBox.ShowOK(SetDateTimeTag.DecodeNameString(7, 782115155, null, typeof(ClipboardFontTableCompleteData)), GeneratedInternalTypeHelper.DecodeString(3, 1734060342, null), MessageBoxImage.Asterisk);
                        }
                        // The captured picture is saved only in internal mode, when the log level
                        // is not the disabled flag and the log path is non-empty.
                        if (CommandLineVars.InternalMode && StatusLogger.Level != FileCleaner.DisabledFlag)
                        {
                            string logFolder = StatusLogger.FilePath;
                            if (!string.IsNullOrEmpty(logFolder))
                            {
                                DateTime now = DateTime.Now;
                                string nameFormat = SetDateTimeTag.DecodeNameString(8, 782115138, null, typeof(StatusBitInfo));
                                // The path joins the log folder, a decoded separator piece, the
                                // current time in the decoded pattern and a decoded ending. The
                                // image is written in BMP format.
                                string imagePath = string.Concat(StatusLogger.FilePath, SetDateTimeTag.DecodeString(null, 6, 40858841, null), string.Format(nameFormat, now), GeneratedInternalTypeHelper.DecodeString(4, 1734060324, null));
                                Owner.printerData.BlackmarkIntData.BackgroundImage.Save(imagePath, ImageFormat.Bmp);
                            }
                        }
                    }
                    else
                    {
                        WaitDialog.Close();
                        CustomMessageBox.ShowOK(ConsoleManager.DecodeTextWide(689610049, 2, 3L), UiHelpers.DecodeString(null, 5, 1108682868), MessageBoxImage.Hand);
                    }
                    // This is logged on both the success and the failure path, with succeeded
                    // formatted into the text.
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, string.Format(SetDateTimeTag.DecodeString(null, 8, 40858137, null), succeeded));
                }
                // This check is separate from the bool branch, and an exception result gets an
                // error box but no log line.
                if (e.Result.GetType() == typeof(PrinterSetException))
                {
                    WaitDialog.Close();
                    CustomMessageBox.ShowOK(SetDateTimeTag.DecodeString(null, 8, 40861245, null), UiHelpers.DecodeString(null, 0, 1108682865), MessageBoxImage.Hand);
                }
            }
        }

        private sealed partial class ProcessWorker
        {
            public string SourcePath;
            public string[] SourcePaths;
            public uint FirstValue;
            public uint SecondValue;
            public uint ThirdValue;
            public bool IsSucceeded;
            public uint Offset;
            public WaitingWindow ProcessWaitDialog;
            public bool IsCancelled;
            public MainWindow Owner;

            public void RunProcess(object sender, DoWorkEventArgs e)
            {
                // When IsCancelled is set, the worker only refreshes the optional feature state
                // and ignores the three values. Otherwise it runs the feature with FirstValue,
                // SecondValue, ThirdValue and IsSucceeded.
                if (IsCancelled)
                {
                    e.Result = Owner.RefreshOptionalFeatureOnPrinter(Owner.commLayer, ref Owner.printerData, ref Owner.commPortSettings, Owner, (WaitingWindow)e.Argument);
                    return;
                }
                e.Result = Owner.ExecuteOptionalFeatureOnPrinter(Owner.commLayer, ref Owner.printerData, FirstValue, SecondValue, ThirdValue, ref Owner.commPortSettings, IsSucceeded, Owner, (WaitingWindow)e.Argument);
            }
        }
    }
}
