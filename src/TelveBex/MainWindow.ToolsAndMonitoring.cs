/*
 * Runs printer maintenance tools from the main window and starts or stops background status
 * monitoring. A tool button's tag fills a PrintJobState. For one tool id, a user-chosen spec file
 * is read into bytes and passed as the only extra argument. The job then runs on a
 * BackgroundWorker while a modal waiting window is shown. The printer helpers share the
 * printerComm object; each one logs, makes its calls inside a try block, and turns any exception
 * into a log entry, so failure shows up as false or null rather than a throw. The start/stop
 * handler either launches a background setup pass or signals and ends the running worker thread,
 * then re-enables tabs and buttons and clears the status panel.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using TelveBex.Communication;
using TelveBex.Models;
using TelveBex.Models.ToolsItems;
using TelveBex.Windows;
using TelveBex.Views;
using TelveBex.Tools;
using System.Threading;
using PrinterUpgrade;

namespace TelveBex
{
    /// <summary>
    /// Logique d'interaction pour MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Use a tool
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUploadSptClick(object sender, RoutedEventArgs e)
        {
            // The job state is created per click and carries everything the worker needs, so two
            // clicks never share state.
            PrintJobState tPrintJobState = new PrintJobState();
            tPrintJobState.Owner = this;
            // ExtraArgs and ResultObject start null, so a tool that needs no file runs with no
            // parameter array.
            tPrintJobState.ExtraArgs = null;
            tPrintJobState.ResultObject = null;

            // The sender must be a Button whose Tag is a ToolTag; any other sender or tag throws
            // an InvalidCastException here.
            ToolTag cToolTag = (ToolTag)((Button)sender).Tag;

            // The job state's fields carry tool values under unrelated names: PageCount holds the
            // tool number, PageLimit the tool id and StepIndex the timeout.
            tPrintJobState.PageCount = cToolTag.ToolNumber;
            tPrintJobState.PageLimit = cToolTag.ToolId;
            // The timeout is scaled by CommandLineVars.TimeM and cast to uint; for example, a
            // timeout of 3 with a multiplier of 2 gives a StepIndex of 6.
            tPrintJobState.StepIndex = (uint)(cToolTag.Timeout * CommandLineVars.TimeM);

            /* This tool needs a SPT file */
            if (tPrintJobState.PageLimit == 32u)
            {
                // The file dialog appears only for the tool whose id is 32; every other tool skips
                // straight to the port check.
                OpenFileDialog odFileDialog = new OpenFileDialog();
                odFileDialog.DefaultExt = GenericConst.FILE_EXTENSION_SPT;
                odFileDialog.Filter = GenericConst.FILE_DESCRIPTION_SPT;
                odFileDialog.RestoreDirectory = true;

                // ShowDialog returns a nullable bool, so both cancel and a dialog closed without a
                // choice abandon the tool before anything is sent.
                if (odFileDialog.ShowDialog() != true)
                {
                    return;
                }

                // The whole file is read into memory at once, and a null result is how a failed
                // read is reported.
                Byte[] tIoFile = GenericFunctions.FileToByteArray(odFileDialog.FileName);

                if (tIoFile == null)
                {
                    // A failed read stops here with an error box, so no job starts without its
                    // file.
                    CustomMessageBox.ShowOK(ConsoleManager.DecodeText(1057315654, 4, null), UiHelpers.DecodeString(null, 5, 1108682868), MessageBoxImage.Error);
                    return;
                }

                /* IO file */
                tPrintJobState.ExtraArgs = new object[1];
                // The file bytes become the only element of the parameter array the worker
                // receives.
                tPrintJobState.ExtraArgs[0] = tIoFile;
            }

            // Create a new BackgroundWorker object.
            BackgroundWorker tToolThreadWorker = new BackgroundWorker();

            // Create a WaitingWindow object.
            tPrintJobState.PrintWaitDialog = new WaitingWindow();
            // Set the Owner property to show the window as a modal child window
            tPrintJobState.PrintWaitDialog.Owner = Application.Current.MainWindow;

            // Port settings are checked only after the dialog and file read, so a user can pick a
            // file and still be stopped here; in that case the worker created above is never
            // started.
            if ((commPortSettings == null) || (!commPortSettings.IsValid))
            {
                // The refusal is logged as well as shown, so it leaves a trace even though no job
                // ran.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, ConsoleManager.DecodeTextWide(689608283, 6, 15L));
                CustomMessageBox.ShowOK(ConsoleManager.DecodeTextWide(689608284, 1, 8L), UiHelpers.DecodeString(null, 7, 1108682870), MessageBoxImage.Exclamation);
                return;
            }

            // Hook up the events.
            tToolThreadWorker.DoWork += new DoWorkEventHandler(tPrintJobState.RunPrintJob);
            // Both handlers belong to the per-click job state, so that object, not the window,
            // owns the run and its result.
            tToolThreadWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(tPrintJobState.OnPrintJobCompleted);

            // Start the asynchronous operation.
            tToolThreadWorker.RunWorkerAsync(tPrintJobState.PrintWaitDialog);

            // Display waiting window
            tPrintJobState.PrintWaitDialog.ShowDialog();
        }

        /// <summary>
        /// Printer Init and tool execution
        /// </summary>
        /// <param name="cCommLayer"></param>
        /// <param name="tPrinterData"></param>
        /// <param name="tPrinterSettings"></param>
        private bool ExecutePrinterCommand(CommLayer cCommLayer,
                                           ref PrinterData tPrinterData,
                                           UInt32 iToolID,
                                           UInt32 iToolTimeout,
                                           ref CommPortSettings tPrinterSettings,
                                           ref object tReturnedData,
                                           int iToolNumber,
                                           WaitingWindow cWaitingWindow,
                                           Object[] pParameters)
        {
            // Returns true only when both init and tool execution finish without throwing. Any
            // exception is logged and swallowed, leaving the result false and tReturnedData
            // unassigned by this call.
            bool bResult = false;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, SetDateTimeTag.DecodeNameString(2, 782118355, null, typeof(SetupItemHeader)));

            try
            {
                /* Init Printer */
                WaitingWindow.SetWaitingWindowText(cWaitingWindow, SetDateTimeTag.DecodeLiteral(null, 0, 1553387527), ConsoleManager.DecodeText(1057311289, 0, null), ConsoleManager.DecodeText(1057311292, 5, null));
                // Init must come first because it updates tPrinterData and tPrinterSettings by
                // ref, and those updated values are what the tool call below receives.
                printerComm.PrnCom_Init(cCommLayer, ref tPrinterData, ref tPrinterSettings);

                // The waiting window text is updated between steps, so the user sees which stage
                // is running.
                WaitingWindow.SetWaitingWindowText(cWaitingWindow, SetDateTimeTag.DecodeLiteral(null, 5, 1553388417), XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(2, 1734061069, null), ConsoleManager.DecodeText(1057311290, 3, null));

                /* Execute Tool on Printer */
                tReturnedData = printerComm.PrnComExecToolOnPrinter(cCommLayer, tPrinterData, iToolID, iToolTimeout, tPrinterSettings, iToolNumber, pParameters, true);

                // This is reached only when neither init nor tool execution threw.
                bResult = true;
            }
            catch (PridaRixException ex)
            {
                /* Debug */
                StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
            }
            catch (PrinterSetException ex)
            {
                /* Debug */
                StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
            }
            catch (Exception ex)
            {
                /* Debug */
                StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
            }

            /* Debug */
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, SetDateTimeTag.DecodeString(null, 0, 40858129, null) + bResult);

            // Callers that get false should not rely on tReturnedData, because the tool call never
            // assigned it.
            return bResult;
        }


        /// <summary>
        /// Get the general status of the printer
        /// </summary>
        /// <param name="cCommLayer"></param>
        /// <param name="psPrinterData"></param>
        /// <param name="psPrinterSettings"></param>
        /// <returns></returns>
        private byte[] FetchGeneralStatus(CommLayer cCommLayer,
                                          ref PrinterData psPrinterData,
                                          ref CommPortSettings psPrinterSettings)
        {
            // Null is returned whenever the status read throws; a null from the comm layer itself
            // looks the same to the caller.
            byte[] tPrinterReply = null;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, SetDateTimeTag.DecodeNameString(4, 782118357, null, typeof(SetAFontInformationsWindow)));

            try
            {
                // The printer is not initialised here; the data and settings passed in are used as
                // they stand, so the caller must have prepared them.
                tPrinterReply = printerComm.PrnCom_GetPrinterStatusGeneral(cCommLayer, psPrinterData, psPrinterSettings);
            }
            catch (PridaRixException ex)
            {
                /* Debug */
                StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
            }
            catch (PrinterSetException ex)
            {
                /* Debug */
                StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
            }
            catch (Exception ex)
            {
                /* Debug */
                StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
            }

            return tPrinterReply;
        }

        /// <summary>
        /// Reads the extended status in the same way as the general status: the call is wrapped,
        /// any exception is logged, and null is returned on failure.
        /// </summary>
        private byte[] FetchExtendedStatus(CommLayer cCommLayer,
                                           ref PrinterData psPrinterData,
                                           ref CommPortSettings psPrinterSettings)
        {
            byte[] tPrinterReply = null;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, SetDateTimeTag.DecodeNameString(0, 782118353, null, typeof(PswUpgrader)));

            try
            {
                // As with the general status, no init is done here before the read.
                tPrinterReply = printerComm.PrnCom_GetPrinterStatusExtended(cCommLayer, psPrinterData, psPrinterSettings);
            }
            catch (PridaRixException ex)
            {
                /* Debug */
                StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
            }
            catch (PrinterSetException ex)
            {
                /* Debug */
                StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
            }
            catch (Exception ex)
            {
                /* Debug */
                StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
            }

            return tPrinterReply;
        }

        /// <summary>
        /// Init the printer
        /// </summary>
        /// <param name="cCommLayer"></param>
        /// <param name="tPrinterData"></param>
        /// <param name="tPrinterSettings"></param>
        /// <param name="cWaitingWindow"></param>
        /// <returns></returns>
        private bool InitializePrinterComm(CommLayer cCommLayer,
                                           ref PrinterData tPrinterData,
                                           ref CommPortSettings tPrinterSettings,
                                           WaitingWindow cWaitingWindow)
        {
            // Performs only the init step of ExecutePrinterCommand, without running a tool, for
            // callers that just need the printer prepared.
            Boolean tResult = false;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, SetDateTimeTag.DecodeNameString(7, 782118358, null, typeof(PrinterUpgrader.ComWriteContext)));

            try
            {
                WaitingWindow.SetWaitingWindowText(cWaitingWindow, SetDateTimeTag.DecodeLiteral(null, 3, 1553387524), ConsoleManager.DecodeText(1057311292, 5, null), ConsoleManager.DecodeText(1057311292, 5, null));

                /* Init Printer */
                printerComm.PrnCom_Init(cCommLayer, ref tPrinterData, ref tPrinterSettings);

                // This is set only after init returns normally; any exception leaves the result
                // false.
                tResult = true;
            }
            catch (PridaRixException ex)
            {
                /* Debug */
                StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
            }
            catch (PrinterSetException ex)
            {
                /* Debug */
                StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
            }
            catch (Exception ex)
            {
                /* Debug */
                StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
            }

            /* Debug */
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, SetDateTimeTag.DecodeString(null, 0, 40858129, null) + tResult);

            // The logged result matches the returned one, so the log shows whether init succeeded.
            return tResult;
        }

        /// <summary>
        /// Funtion : OnPasteFilter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPasteFilter(object sender, DataObjectPastingEventArgs e)
        {
            // A paste that carries no string data is cancelled outright.
            if (e.DataObject.GetDataPresent(typeof(System.String)))
            {
                String tLine = (String)e.DataObject.GetData(typeof(System.String));

                Regex numberregex = new Regex(SetDateTimeTag.DecodeLiteral(null, 0, 1553388479));
                // A string paste is kept only when the pattern finds a match in the pasted text,
                // as Regex.IsMatch reports.
                if (!numberregex.IsMatch(tLine))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }


        /// <summary>
        /// Function : PreviewTextInputValueTextProcess
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PreviewTextInputValueTextProcess(object sender, TextCompositionEventArgs e)
        {
            // The regex is built again on every keystroke.
            Regex numberregex = new Regex(SetDateTimeTag.DecodeLiteral(null, 5, 1553388474));
            // Setting Handled to true blocks the typed text. Here a match rejects the input, the
            // reverse of the paste filter, where a match allows the paste.
            e.Handled = numberregex.IsMatch(e.Text);
        }

        /// <summary>
        /// Function : SetMinimizeButtonsVisible
        /// </summary>
        /// <param name="bShow"></param>
        private void SetMinimizeButtonsVisible(Boolean bShow)
        {
            // Lets the window show or hide its minimize buttons, for example to hide them while
            // monitoring runs.
            GenericFunctions.ShowMinimizeButtons(this, bShow);
        }

        /// <summary>
        /// Function : SetControlsEnabled
        /// </summary>
        /// <param name="bEnable"></param>
        /// <param name="bIncludeSecond"></param>
        private void SetControlsEnabled(Boolean bEnable, Boolean bIncludeSecond)
        {
            // The top, primary, bottom and fifth button groups always follow bEnable.
            mainButtonsTop.IsEnabled = bEnable;
            ButtonsPrimary.IsEnabled = bEnable;

            // The second button group changes only when asked, so it can keep its state while the
            // others are switched.
            if (bIncludeSecond)
            {
                MainButtonSecond.IsEnabled = bEnable;
            }

            mainButtonsBottom.IsEnabled = bEnable;
            MainButtonFifth.IsEnabled = bEnable;
        }

        /// <summary>
        /// Function : UpdateTabAvailability (every tab but the given one)
        /// </summary>
        /// <param name="bSetEnable"></param>
        /// <param name="cTabToolItem"></param>
        private void UpdateTabAvailability(Boolean bSetEnable, TabItem cTabToolItem)
        {
            // Every listed tab except the one passed in is set, so the passed tab keeps its state;
            // passing null sets them all.
            if (cTabToolItem != PrintTabItem)
            {
                PrintTabItem.IsEnabled = bSetEnable;
            }

            if (cTabToolItem != TabItemOne)
            {
                TabItemOne.IsEnabled = bSetEnable;
            }
            if (cTabToolItem != TabItemTwo)
            {
                TabItemTwo.IsEnabled = bSetEnable;
            }
            if (cTabToolItem != TabItemThree)
            {
                TabItemThree.IsEnabled = bSetEnable;
            }
            if (cTabToolItem != TabItemFour)
            {
                TabItemFour.IsEnabled = bSetEnable;
            }
             
            if (cTabToolItem != TabItemSix)
            {
                TabItemSix.IsEnabled = bSetEnable;
            }
            if (cTabToolItem != TabItemSeven)
            {
                TabItemSeven.IsEnabled = bSetEnable;
            }

            if (cTabToolItem != TabItemEight)
            {
                TabItemEight.IsEnabled = bSetEnable;
            }
        }


        /// <summary>
        /// Function : OnStartPrintJob (start or stop the printer operation)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnStartPrintJob(object sender, RoutedEventArgs e)
        {
            // A null workerThread means no monitoring is running, so this click starts a setup
            // pass; otherwise the click stops the running thread.
            if (workerThread == null)
            {
                PrintSession tPrintSession = new PrintSession();
                tPrintSession.Owner = this;

                // Without valid port settings, nothing is started and the user is warned.
                if ((commPortSettings == null) || (!commPortSettings.IsValid))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, ConsoleManager.DecodeTextWide(689608286, 3, 5L));

                    CustomMessageBox.ShowOK(ConsoleManager.DecodeTextWide(689608287, 2, 8L), UiHelpers.DecodeString(null, 7, 1108682870), MessageBoxImage.Exclamation);
                    return;
                }

                /* Create a new BackgroundWorker object. */
                BackgroundWorker tPrintThreadWorker = new BackgroundWorker();

                /* Create a WaitingWindow object. */
                tPrintSession.SetupWaitDialog = new WaitingWindow();
                /* Set the Owner property to show the window as a modal child window */
                tPrintSession.SetupWaitDialog.Owner = Application.Current.MainWindow;

                /* Hook up the events. */
                tPrintThreadWorker.DoWork += new DoWorkEventHandler(RunPrinterOperationInBackground);
                // DoWork runs a method of this window, while completion goes to the session
                // object's SetupThreads.
                tPrintThreadWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(tPrintSession.SetupThreads);

                /* Start the asynchronous operation. */
                tPrintThreadWorker.RunWorkerAsync(tPrintSession.SetupWaitDialog);

                /* Display waiting window */
                tPrintSession.SetupWaitDialog.ShowDialog();
                // This return keeps the start path from falling through into the stop path below.
                return;
            }

            /* Stop the running operation */
            if (workerThread.IsAlive)
            {
                // The UI thread spins until IsDeviceReady returns true, with no timeout, so the
                // window cannot respond until then.
                SpinWait.SpinUntil(IsDeviceReady);
                // Setting startEvent releases whatever is waiting on it, and retryCount is reset
                // atomically through Interlocked.Exchange.
                startEvent.Set();
                Interlocked.Exchange(ref retryCount, 0);

                // The code waits at most 5000 ms for doneEvent, and the thread is aborted whether
                // or not the event was signalled.
                doneEvent.WaitOne(5000);
                workerThread.Abort();
            }

            // The field is cleared even if the thread had already ended, so the next click starts
            // a fresh run.
            workerThread = null;
            // The status panel is disabled because no thread feeds it any more.
            statusItemPanel.IsEnabled = false;

            startPrintJobButton.Content = SetDateTimeTag.DecodeString(null, 4, 40860210, null);
            // Every tab except TabItemSix is re-enabled; TabItemSix keeps whatever state it had.
            UpdateTabAvailability(true, TabItemSix);

            // The second button group is included, so every button group is enabled again.
            SetControlsEnabled(true, true);
            SetMinimizeButtonsVisible(true);
            ContentScroller.IsEnabled = true;

            // The progress area is collapsed, so it takes no layout space when idle.
            printJobStatusText.Visibility = Visibility.Collapsed;

            // General, extended and info status are all reset, so values from the stopped session
            // are not shown.
            statusItemPanel.ResetStatusGen();
            statusItemPanel.ResetStatusExt();
            statusItemPanel.ResetStatusInfo();
        }
    }
}
