/*
 * Background-worker bodies for the main window, plus the callbacks that finish those jobs. Each
 * DoWork handler takes its input from e.Argument (a file path, a WaitingWindow or an argument
 * list), calls a printer-communication or file-loading routine, and stores the outcome in
 * e.Result. Several workers overwrite shared window fields such as printerData, moduleFontData,
 * fontData and pswFile, and pass commLayer and commPortSettings by ref, so their completion
 * handlers should read those fields only after the worker ends. The nested context classes carry
 * the WaitingWindow and the owning MainWindow into those callbacks, which close the waiter,
 * refresh the window on success, show a message box and write a log entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using Microsoft.Win32;
using TelveBex.Models;
using TelveBex.Models.ToolsItems;
using TelveBex.Windows;
using System.ComponentModel;
using TelveBex.Views;
using TelveBex.Communication;
using TelveBex.Tools;
using System.Threading;
using PrinterUpgrade;

namespace TelveBex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region main functions
        #region background workers
        #region cleanup

        #region ResetPrinterInBackground

        /// <summary>
        /// Reads all printer data, then may send a reset. Only the read's result reaches e.Result,
        /// because the reset step never assigns it and any exception from it is swallowed.
        /// </summary>
        private void ResetPrinterInBackground(object sender, DoWorkEventArgs e)
        {
            // printerData is passed by ref to the read, so it must exist before the read fills it.
            if (printerData == null)
            {
                printerData = new PrinterData();
            }

            // e.Argument must be the WaitingWindow shown for this job, or the cast throws on the
            // worker thread.
            e.Result = ReadAllPrinterData(commLayer, ref printerData, ref commPortSettings, (WaitingWindow) e.Argument);

            try
            {
                // The reset is sent only when the command-line option asks for it, and always
                // after the read, so the data is read before the printer restarts.
                if (CommandLineVars.ResetPrinterAfterOP == true)
                {
                    printerComm.PrnCom_SendBufferToPrinterWithOpen(commLayer, ref commPortSettings, Commands.GetCommand_PrnReset());
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, App.DecryptString(4, 'b', 15, 1812922287));
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion ResetPrinterInBackground
        #region ReadPrinterSettings
        /// <summary>
        /// e.Argument is a file path. The upper-cased extension is compared with one constant: a
        /// match goes to LoadPrinterData, and anything else goes to TryLoadPrinterData. Both fill
        /// printerData by ref.
        /// </summary>
        private void ReadPrinterSettings(object sender, DoWorkEventArgs e)
        {
            string szATPaths = (string)e.Argument;

            if (Path.GetExtension(szATPaths).ToUpper() == ConsoleManager.DecodeTextWide(689609149, 0, 1L))
            {
                e.Result = LoadPrinterData(szATPaths, ref printerData);
            }
            else
            {
                e.Result = TryLoadPrinterData(szATPaths, ref printerData);
            }
        }
        #endregion ReadPrinterSettings
        #region LoadCfnFontInBackground
        /// <summary>
        /// fontData is cleared first, so a failed load leaves null instead of an older font. Any
        /// exception, including one from a null moduleFontData, gives false.
        /// </summary>
        private void LoadCfnFontInBackground(object sender, DoWorkEventArgs e)
        {
            string szPathCfn = (string)e.Argument;
            this.fontData = null;

            try
            {
                this.fontData = moduleFontData.LoadCFNFromFile(szPathCfn);
                e.Result = true;
            }
            catch (Exception)
            {
                this.fontData = null;
                e.Result = false;
            }
        }
        #endregion LoadCfnFontInBackground
        #endregion cleanup
        #region upgrade
        #region LoadFontFileInBackground

        /// <summary>
        /// Picks a loader by the upper-cased extension. The first constant loads a new
        /// ModuleFontData directly from the file. The second treats the file as an upgrade package
        /// and loads the font module from inside it. Any other extension gives false.
        /// </summary>
        private void LoadFontFileInBackground(object sender, DoWorkEventArgs e)
        {
            string strPath = (string)e.Argument;
            string strExt = Path.GetExtension(strPath);
            object objRes;
            bool blnFound = false;

            strExt = strExt.ToUpper();

            if (strExt == SetDateTimeTag.DecodeString(null, 8, 40858835, null))
            {
                this.moduleFontData = new ModuleFontData();
                e.Result = this.moduleFontData.LoadModuleFromFile(strPath, CommandLineVars.ShowAllFonts);
                return;
            }

            if (strExt != SetDateTimeTag.DecodeNameString(8, 782117438, null, typeof(UIToolsOpButtonMinus)))
            {
                e.Result = false;
                return;
            }

            List<string> colItemNames = new List<string>();
            this.pswFile = new PSWFile();

            // The upgrade loader returns an object. Only a boolean true lets the method go on;
            // null, a PrinterSetException or false all give false.
            objRes = LoadUpgradeFromFile(strPath, ref pswFile, ref colItemNames, true);

            if (objRes == null)
            {
                e.Result = false;
                return;
            }

            // GetType is compared exactly, so a subclass of PrinterSetException misses this test.
            // It still fails the bool check below.
            if (objRes.GetType() == typeof(PrinterSetException))
            {
                e.Result = false;
                return;
            }

            if (objRes.GetType() != typeof(bool))
            {
                e.Result = false;
                return;
            }

            if ((bool)objRes == false)
            {
                e.Result = false;
                return;
            }

            #region load module from upgrade file
            // Only module headers are taken. With none, or with a null array, the method returns
            // without assigning e.Result.
            PSWHeader[] vetPSWHeader = (PSWHeader[])this.pswFile.GetHeaders(PSWHeader.HTYPE.MODULE);

            if (vetPSWHeader == null)
            {
                return;
            }

            if (vetPSWHeader.Length <= 0)
            {
                return;
            }

            PSWHeaderModule objPSWHdrCurMdl;
            for (Int32 i = 0; i <= vetPSWHeader.Length - 1; i++)
            {
                objPSWHdrCurMdl = (PSWHeaderModule)vetPSWHeader[i];

                // The first module header with ID 0 is loaded and its load result becomes
                // e.Result. Later headers are ignored.
                if ((Int32)objPSWHdrCurMdl.modModuleID == 0)
                {
                    blnFound = true;
                    this.moduleFontData = new ModuleFontData();
                    bool blnLoad = this.moduleFontData.LoadModuleFromMemory(objPSWHdrCurMdl.bDataBuffer, CommandLineVars.ShowAllFonts);
                    e.Result = blnLoad;
                    return;
                }
            }

            // Reached only when no module header has ID 0.
            if (!blnFound)
            {
                e.Result = false;
            }
            #endregion load module from upgrade file
        }
        #endregion LoadFontFileInBackground
        #region LoadModuleFromMemoryInBackground
        /// <summary>
        /// Reads the raw module bytes from the printer. moduleFontData is replaced only when the
        /// read succeeds; on failure the previous instance stays and false is returned.
        /// </summary>
        private void LoadModuleFromMemoryInBackground(object sender, DoWorkEventArgs e)
        {
            byte[] bModule = null;
            bool blnRes = TryReadModuleFont(commLayer, ref bModule, ref commPortSettings, (WaitingWindow)e.Argument);

            if (blnRes)
            {
                moduleFontData = new ModuleFontData();
                e.Result = moduleFontData.LoadModuleFromMemory(bModule, CommandLineVars.ShowAllFonts);
            }
            else
            {
                e.Result = blnRes;
            }
        }
        #endregion LoadModuleFromMemoryInBackground
        #region SaveModuleInBackground
        /// <summary>
        /// Saves whatever moduleFontData currently holds, so a module must already be loaded.
        /// </summary>
        private void SaveModuleInBackground(object sender, DoWorkEventArgs e)
        {
            string szPath = (string)e.Argument;
            e.Result = moduleFontData.SaveModuleToFile(szPath);
        }
        #endregion SaveModuleInBackground
        #region ExportFileInBackground
        /// <summary>
        /// e.Argument is a List&lt;object&gt; read by position: [0] the export type, [1] the target
        /// path, [2] the PrinterData, [3] the ProtocollDataAvailable. A different order or count
        /// throws on the worker thread.
        /// </summary>
        private static void ExportFileInBackground(object sender, DoWorkEventArgs e)
        {
            List<object> colAruments = e.Argument as List<object>;

            ExportToFile objExportTo = new ExportToFile();
            e.Result = objExportTo.ExportToExternalFile((ExportToFile.ExportToFileType)colAruments[0],
                                                        (String)colAruments[1],
                                                        (PrinterData)colAruments[2],
                                                        (ProtocollDataAvailable)colAruments[3]);
        }
        #endregion ExportFileInBackground
        #endregion upgrade
        #region receipt

        #region ExecuteCommandAsync
        private void ExecuteCommandAsync(object sender, DoWorkEventArgs e)
        {
            // Sends the window's moduleData to the printer.
            e.Result = WriteModuleToPrinter(commLayer, moduleData, ref commPortSettings, (WaitingWindow)e.Argument);
        }

        #endregion ExecuteCommandAsync
        #region RunPrinterOperationInBackground
        private void RunPrinterOperationInBackground(object sender, DoWorkEventArgs e)
        {
            // The worker may replace printerData and commPortSettings through the ref arguments.
            e.Result = InitializePrinterComm(commLayer, ref printerData, ref commPortSettings, (WaitingWindow)e.Argument);
        }

        #endregion RunPrinterOperationInBackground
        #region ProcessWaitingOperation
        private void ProcessWaitingOperation(object sender, DoWorkEventArgs e)
        {
            // The worker may replace printerData and commPortSettings through the ref arguments.
            e.Result = ConnectAndReadLogos(commLayer, ref printerData, ref commPortSettings, (WaitingWindow) e.Argument);
        }
        #endregion ProcessWaitingOperation
        #region ReadHeaderStatusInBackground
        private void ReadHeaderStatusInBackground(object sender, DoWorkEventArgs e)
        {
            // Only commPortSettings is passed by ref here; printerData is not touched.
            e.Result = InitializeAndReadFonts(commLayer, ref commPortSettings, (WaitingWindow)e.Argument);
        }
        #endregion ReadHeaderStatusInBackground

        #endregion receipt

        #endregion background workers

        #region status flags

        /// <summary>
        /// All seven flag methods do the same thing on the shared retryCount. They atomically set
        /// it to 1 if it is 0, and return true only if it was 0. Example: with retryCount at 0, the
        /// first call of any of them returns true and leaves 1, and every later call returns false
        /// until retryCount is set back to 0.
        /// </summary>
        private bool ValidateStatusFlag()
        {
            return Interlocked.CompareExchange(ref retryCount, 1, 0) == 0;
        }

        private bool IsDeviceReady()
        {
            return Interlocked.CompareExchange(ref retryCount, 1, 0) == 0;
        }

        private bool CheckHeadTestStatus()
        {
            return Interlocked.CompareExchange(ref retryCount, 1, 0) == 0;
        }

        private bool IsRetryExhausted()
        {
            return Interlocked.CompareExchange(ref retryCount, 1, 0) == 0;
        }

        private bool CheckBaseResponseStatus()
        {
            return Interlocked.CompareExchange(ref retryCount, 1, 0) == 0;
        }

        private bool IsTimeoutElapsed()
        {
            return Interlocked.CompareExchange(ref retryCount, 1, 0) == 0;
        }

        private bool IsFlashBusy()
        {
            return Interlocked.CompareExchange(ref retryCount, 1, 0) == 0;
        }

        #endregion status flags

        #region worker contexts

        /// <summary>
        /// Completion callback for a setup job. e.Result must be a ReturnFunc.
        /// </summary>
        internal sealed class SetupCompletionHandler
        {
            public WaitingWindow Waiter;
            public MainWindow Owner;

            public void OnPrinterSetupCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                // The waiting window is closed first, whatever the outcome.
                Waiter.Close();
                ReturnFunc objRet = e.Error == null ? (ReturnFunc)e.Result : null;

                if (objRet != null && objRet.Return)
                {
                    // On success the window reloads every data type and then its configuration
                    // values.
                    Owner.RefreshPrinterState(Owner.printerData, ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_EVERYTHING);
                    Owner.ApplyFunctionValues(MainWindowFunctionType.CfgLoadPrinterValues, false);

                    // The window gets its own array, built by LogoItem.CloneArray from a shallow
                    // copy of printerData.LogoItems. A null list becomes an empty array, so later
                    // code never sees null.
                    if (Owner.printerData.LogoItems != null)
                    {
                        Owner.logoItems = LogoItem.CloneArray((LogoItem[])Owner.printerData.LogoItems.Clone());
                    }
                    else
                    {
                        Owner.logoItems = new LogoItem[0];
                    }

                    Owner.ToolsButton.IsChecked = false;
                    Owner.ToolsButton.Refresh(true);
                    // Called with null sender and args, so that handler must accept nulls.
                    Owner.OnScanPreviewMouseUp(null, null);

                    // A message from the job is appended to the success text. Without one, a
                    // success box appears only when FeatureFlags.FlagFour is set.
                    if (objRet.Message != null)
                    {
                        CustomMessageBox.ShowOK(ConsoleManager.DecodeText(1057311972, 3, null) + objRet.Message,
                                                App.DecryptString(3, 'ý', 9, 1812920157),
                                                MessageBoxImage.Asterisk);
                    }
                    else if (FeatureFlags.FlagFour)
                    {
                        CustomMessageBox.ShowOK(ConsoleManager.DecodeText(1057311744, 4, null),
                                                App.DecryptString(1, '\u0018', 5, 1812920159),
                                                MessageBoxImage.Asterisk);
                    }
                }
                else
                {
                    // Failure always shows an error box, with the job's message appended when one
                    // exists.
                    if (objRet != null && objRet.Message != null)
                    {
                        CustomMessageBox.ShowOK(ConsoleManager.DecodeTextWide(689610045, 8, 11L) + objRet.Message,
                                                UiHelpers.DecodeString(null, 5, 1108682868),
                                                MessageBoxImage.Hand);
                    }
                    else
                    {
                        CustomMessageBox.ShowOK(ConsoleManager.DecodeTextWide(689610051, 0, 15L),
                                                UiHelpers.DecodeString(null, 6, 1108682871),
                                                MessageBoxImage.Hand);
                    }
                }

                // Logs on both paths, with the whole ReturnFunc put into the format string.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, string.Format(SetDateTimeTag.DecodeString(null, 0, 40858129, null), (object)objRet));
            }
        }

        /// <summary>
        /// Completion callback for an upgrade job. e.Result must be a bool; it carries no message
        /// text.
        /// </summary>
        internal sealed class FilePrintContext
        {
            public WaitingWindow Waiter;
            public MainWindow Owner;

            public void OnUpgradeCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                Waiter.Close();
                bool blnRes = (bool)e.Result;

                if (blnRes)
                {
                    Owner.RefreshPrinterState(Owner.printerData, ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_EVERYTHING);
                    Owner.ApplyFunctionValues(MainWindowFunctionType.CfgLoadPrinterValues, false);

                    if (Owner.printerData.LogoItems != null)
                    {
                        Owner.logoItems = LogoItem.CloneArray((LogoItem[])Owner.printerData.LogoItems.Clone());
                    }
                    else
                    {
                        Owner.logoItems = new LogoItem[0];
                    }

                    Owner.ToolsButton.IsChecked = false;
                    Owner.ToolsButton.Refresh(true);
                    Owner.OnScanPreviewMouseUp(null, null);

                    // Success is announced only when FeatureFlags.FlagFour is set.
                    if (FeatureFlags.FlagFour)
                    {
                        CustomMessageBox.ShowOK(SetDateTimeTag.DecodeLiteral(null, 7, 1553390923),
                                                XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(7, 1734059856, null),
                                                MessageBoxImage.Asterisk);
                    }
                }
                else
                {
                    // Failure always shows an error box.
                    CustomMessageBox.ShowOK(ConsoleManager.DecodeTextWide(689610053, 6, 13L),
                                            UiHelpers.DecodeString(null, 7, 1108682870),
                                            MessageBoxImage.Hand);
                }

                // Logs the boolean result on both paths.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, string.Format(SetDateTimeTag.DecodeString(null, 1, 40858128, null), (object)blnRes));
            }
        }

        private sealed partial class ButtonContext
        {
            /// <summary>
            /// Chooses which data PrintPrinterData transfers.
            /// </summary>
            public ProtocollDataAvailable DataType;
            public WaitingWindow Waiter;
            public MainWindow Owner;

            public void RunDataTransfer(object sender, DoWorkEventArgs e)
            {
                // The owner's fields are passed by ref, so the worker writes straight back into
                // the window's printerData and commPortSettings.
                e.Result = Owner.PrintPrinterData(Owner.commLayer, ref Owner.printerData, DataType, ref Owner.commPortSettings, (WaitingWindow)e.Argument);
            }
        }

        #endregion worker contexts
        #endregion main functions
    }

}
