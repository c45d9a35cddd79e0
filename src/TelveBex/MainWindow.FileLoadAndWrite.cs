/*
 * Runs the main window's file-loading and printer-writing actions. Each action builds a helper
 * object (FileLoadWorker, LoadContext, StatusChecker or TaskRunner), attaches its handlers to a
 * new BackgroundWorker, starts the worker and then opens a modal WaitingWindow. While the dialog
 * is open, the work runs on a pool thread, and the helper's completion handler runs when it
 * finishes. The write actions first check that the port settings exist and are valid and that file
 * data is loaded; if not, they log the problem and warn the user instead of starting. The static
 * loaders fill an info list from the loaded file, and any exception is logged and reported as a
 * false result.
 */
using TelveBex.Communication;
using TelveBex.Models;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using TelveBex.Windows;
using Microsoft.Win32;
using PrinterUpgrade;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace TelveBex
{
    public partial class MainWindow : Window
    {

        #region 内部方法
        private void OnLoadFileClick(object sender, RoutedEventArgs e)
        {
            // The worker, the waiting window and an empty fileList are all prepared before the
            // file dialog opens. If the user cancels, none of them is started or shown, and they
            // are simply dropped.
            FileLoadWorker loadWorker = new FileLoadWorker();
            loadWorker.owner = this;
            loadWorker.filePath = ConsoleManager.DecodeText(1057311295, 6, null);
            string strFilter = GenericConst.FILE_DESCRIPTION_PSW_PFW_AND_MODULE;
            BackgroundWorker bgWorker = new BackgroundWorker();
            loadWorker.waitingWindow = new WaitingWindow();

            loadWorker.waitingWindow.Owner = Application.Current.MainWindow;
            WaitingWindow.SetWaitingWindowText(loadWorker.waitingWindow, SetDateTimeTag.DecodeLiteral(null, 0, 1553387631), SetDateTimeTag.DecodeString(null, 4, 40860452, null), ConsoleManager.DecodeText(1057311293, 4, null));

            loadWorker.fileList = new List<string>();

            // The handlers are attached before RunWorkerAsync, so the completion handler cannot be
            // missed even if the work finishes quickly.
            bgWorker.DoWork += new DoWorkEventHandler(loadWorker.OnLoadDoWork);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(loadWorker.OnLoadCompleted);
            OpenFileDialog dlgOpenFile = new OpenFileDialog();
            dlgOpenFile.Filter = strFilter;
            dlgOpenFile.RestoreDirectory = true;

            // ShowDialog returns a nullable bool, so comparing with true treats both false and
            // null as a cancel.
            if (true == dlgOpenFile.ShowDialog())
            {
                string filePath = dlgOpenFile.FileName;
                List<object> listDoWorkArg = new List<object>();
                // The path travels as the first element of a List<object>, which is the argument
                // the DoWork handler receives in e.Argument.
                listDoWorkArg.Add(filePath);
                bgWorker.RunWorkerAsync(listDoWorkArg);
                // The worker is already running when this modal call blocks the click handler, so
                // loading continues while the dialog is open.
                loadWorker.waitingWindow.ShowDialog();
            }
        }

        private void OnBrowseFileClick(object sender, RoutedEventArgs e)
        {
            // Uses the same filter as the load action but hands the chosen path to
            // LoadFileInBackground2, which works through LoadContext instead of FileLoadWorker.
            string strFilter = GenericConst.FILE_DESCRIPTION_PSW_PFW_AND_MODULE;
            OpenFileDialog dlgOpenFile = new OpenFileDialog();
            dlgOpenFile.Filter = strFilter;
            dlgOpenFile.RestoreDirectory = true;

            if (true == dlgOpenFile.ShowDialog())
            {
                string filePath = dlgOpenFile.FileName;
                LoadFileInBackground2(filePath);
            }
        }

        /// <summary>
        /// 读取固件文件
        /// </summary>
        /// <param name="filename">needed. the filename (full path)</param>
        private void LoadFileInBackground2(string filename)
        {
            LoadContext loadContext = new LoadContext();
            loadContext.Owner = this;
            // Both loaded flags start false for each new load; a fresh LoadContext is made on
            // every call, so nothing carries over from an earlier load.
            loadContext.ModuleLoaded = false;
            loadContext.UpgradeLoaded = false;
            BackgroundWorker bgWorker = new BackgroundWorker();
            loadContext.WaitDialog = new WaitingWindow();
            loadContext.WaitDialog.Owner = Application.Current.MainWindow;
            // The chosen filename is passed into the second text call, so the waiting window's
            // text depends on the file being loaded.
            WaitingWindow.SetWaitingWindowText(loadContext.WaitDialog, SetDateTimeTag.DecodeNameString(8, 782116309, null, typeof(BitSourceType.YesNoButtonKey)), SetDateTimeTag.DecodeString(null, 1, 40860449, filename), ConsoleManager.DecodeText(1057311294, 7, null));

            loadContext.ItemNames = new List<string>();
            bgWorker.DoWork += new DoWorkEventHandler(loadContext.LoadModuleAndUpgrade);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(loadContext.OnLoadCompleted);
            List<object> listDoWorkArg = new List<object>();
            listDoWorkArg.Add(filename);
            bgWorker.RunWorkerAsync(listDoWorkArg);
            loadContext.WaitDialog.ShowDialog();
        }

        /// <summary>
        /// Resets the window to a module-only view: it empties and hides the outline, shows the
        /// module controller, and collapses and disables both the upgrade controller and the device
        /// info group.
        /// </summary>
        private void UpdateControlStates()
        {
            upgradeListBox.Items.Clear();

            upgradeListBox.Visibility = Visibility.Hidden;
            writeModuleButton.Visibility = Visibility.Visible;
            upgradeButton.Visibility = Visibility.Collapsed;

            upgradeButton.IsEnabled = false;
            gbPrintDeviceInfo.Visibility = System.Windows.Visibility.Collapsed;
            gbPrintDeviceInfo.IsEnabled = false;
        }

        // 加载模块文件
        public static bool LoadModuleFromFile(string filename, ref ModuleData modData, ref List<string> strListboxInfo)
        {
            // The list is replaced on every call, even when loading fails, so the caller never
            // keeps its old contents. On success it holds one heading line followed by
            // modData.GetFileInfo(). modData is passed by ref but never reassigned here; a null
            // modData throws inside the try and ends as a logged false.
            strListboxInfo = new List<string>();
            try
            {
                bool loadFromFileRes = modData.LoadModuleFromFile(filename);
                if (!loadFromFileRes)
                {
                    return false;
                }
                strListboxInfo.Add(ConsoleManager.DecodeText(1057315385, 6, null));
                strListboxInfo.AddRange(modData.GetFileInfo());
                return true;
            }
            catch (Exception ex)
            {
                // Every exception is logged with the caller's name and turned into false, so
                // callers only ever see success or failure.
                StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
                return false;
            }
        }

        // 加载PFW或PSW文件
        public static object LoadUpgradeFromFile(string filename, ref PSWFile pswData, ref List<string> strListboxInfo, bool bCheckPSW)
        {
            // The result is one of three things: the PrinterSetException object that
            // LoadPSWFromFile returned, false, or true. If LoadPSWFromFile returns null, calling
            // GetType throws, and the catch turns that into false.
            strListboxInfo = new List<string>();

            try
            {
                // 加载 开始
                object res = pswData.LoadPSWFromFile(filename, bCheckPSW);
                // This is an exact type match, so a subclass of PrinterSetException does not take
                // this branch and carries on to the success path.
                if (res.GetType() == typeof(PrinterSetException))
                {
                    return (PrinterSetException)res;
                }
                // 加载 完成，处理结果
                if (res.GetType() == typeof(bool))
                {
                    bool loadPSWRes = (bool)res;
                    if (loadPSWRes == false)
                    {
                        return false;
                    }
                }
                // Reached when the result was true or any type other than bool or
                // PrinterSetException; in those cases the heading and the file info are added.
                strListboxInfo.Add(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(4, 1734060851, null));
                strListboxInfo.AddRange(pswData.GetFileInfo());
            }
            catch (Exception ex)
            {
                StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
                return false;
            }
            return true;
        }


        private void OnWriteModuleClick(object sender, RoutedEventArgs e)
        {
            StatusChecker statusChecker = new StatusChecker();
            statusChecker.Owner = this;
            BackgroundWorker bgWorker = new BackgroundWorker();
            statusChecker.WaitDialog = new WaitingWindow();
            statusChecker.WaitDialog.Owner = Application.Current.MainWindow;
            // Port settings are checked before module data, so when both are missing only the port
            // warning is shown. The StatusChecker and its dialog, already created, are dropped
            // unused.
            if (commPortSettings == null || false == commPortSettings.IsValid)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689608281, 4, 11L));
                CustomMessageBox.ShowOK(ConsoleManager.DecodeTextWide(689608287, 2, 4L), UiHelpers.DecodeString(null, 5, 1108682868), MessageBoxImage.Exclamation);
                return;
            }
            if (moduleData == null)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145125115, sender, 3));
                CustomMessageBox.ShowOK(ConsoleManager.DecodeTextObject(1145125117, null, 5), UiHelpers.DecodeString(null, 0, 1108682865), MessageBoxImage.Exclamation);
                return;
            }
            // The work runs in this window's own ExecuteCommandAsync, while completion goes to
            // StatusChecker. The waiting dialog itself is the worker argument.
            bgWorker.DoWork += new DoWorkEventHandler(ExecuteCommandAsync);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(statusChecker.OnStatusCompleted);
            bgWorker.RunWorkerAsync(statusChecker.WaitDialog);
            statusChecker.WaitDialog.ShowDialog();
        }

        private void OnUpgradeClick(object sender, RoutedEventArgs e)
        {
            TaskRunner taskRunner = new TaskRunner();
            taskRunner.Owner = this;
            BackgroundWorker bgWorker = new BackgroundWorker();
            taskRunner.WaitDialog = new WaitingWindow();
            taskRunner.WaitDialog.Owner = Application.Current.MainWindow;
            if (commPortSettings == null || false == commPortSettings.IsValid)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689608277, 8, 4L));
                CustomMessageBox.ShowOK(ConsoleManager.DecodeTextWide(689608281, 4, 8L), UiHelpers.DecodeString(null, 1, 1108682864), MessageBoxImage.Exclamation);
                return;
            }
            if (pswFile == null)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 3, 1553387678));
                CustomMessageBox.ShowOK(SetDateTimeTag.DecodeLiteral(null, 4, 1553387673), UiHelpers.DecodeString(null, 6, 1108682871), MessageBoxImage.Exclamation);
                return;
            }
            // The default run works on a clone of the file's components, so changes made during
            // the run do not reach pswFile.Components.
            taskRunner.Components = (PSWComponents)pswFile.Components.Clone();

            // When FlagOne is set and the file offers a choice, the user picks components in
            // UpgElementsWindow. The first UPGRADE header's HasExtraData decides the title and the
            // last constructor argument. When there is no choice, the run uses pswFile.Components
            // itself rather than the clone. When the flag is off, the clone is kept.
            if (FeatureFlags.FlagOne)
            {
                if (pswFile.HasModuleToChoose())
                {
                    UpgElementsWindow frmUpg = null;
                    // Takes the first UPGRADE header with no guard, so a file without one throws
                    // here, in the click handler.
                    UpgradeHeader upgradeHeader = (UpgradeHeader)pswFile.GetHeaders(PSWHeader.HTYPE.UPGRADE)[0];

                    if (upgradeHeader.HasExtraData)
                    {
                        frmUpg = new UpgElementsWindow(ConsoleManager.DecodeText(1057315338, 6, null), pswFile.Components, true);
                    }
                    else
                    {
                        frmUpg = new UpgElementsWindow(App.DecryptString(5, '\u0016', 8, 1812921519), pswFile.Components, false);
                    }

                    frmUpg.ShowDialog();

                    // A dialog closed without a result (null) and an explicit false both abort,
                    // and no worker is started.
                    if (!frmUpg.DialogResult.HasValue || !frmUpg.DialogResult.Value)
                    {
                        return;
                    }
                    // The selection from the dialog replaces the clone entirely.
                    taskRunner.Components = frmUpg.ModulesFromUIAvailable;
                }
                else
                {
                    taskRunner.Components = pswFile.Components;
                }
            }

            bgWorker.DoWork += new DoWorkEventHandler(taskRunner.ExecuteTask);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(taskRunner.OnTaskCompleted);
            bgWorker.RunWorkerAsync(taskRunner.WaitDialog);
            taskRunner.WaitDialog.ShowDialog();
        }

        // 写入模块
        private bool WriteModuleToPrinter(CommLayer prnCom, ModuleData modData, ref CommPortSettings portSettings, WaitingWindow frmWriteProgress)
        {
            // The printer link is set up first, then the module is written, and the progress text
            // is updated before each stage. bRes becomes true only if both calls return without
            // throwing. Every exception is caught and logged, so the caller only gets false.
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(7, 782118358, null, typeof(PswUpgrader2)));
            bool bRes = false;
            try
            {
                WaitingWindow.SetWaitingWindowText(frmWriteProgress, SetDateTimeTag.DecodeLiteral(null, 7, 1553387520), ConsoleManager.DecodeText(1057311290, 3, null), ConsoleManager.DecodeText(1057311290, 3, null));
                // portSettings is passed by ref, so PrnCom_Init may change it; whatever it holds
                // afterwards is what the module write uses.
                printerComm.PrnCom_Init(prnCom, ref printerData, ref portSettings);
                WaitingWindow.SetWaitingWindowText(frmWriteProgress, ConsoleManager.DecodeTextWide(689608275, 0, 2L), ConsoleManager.DecodeTextWide(689608249, 5, 1L), ConsoleManager.DecodeText(1057311289, 0, null));
                printerComm.PrnCom_WriteModule(prnCom, modData, portSettings, frmWriteProgress, this);
                bRes = true;
            }
            catch (PridaRixException cELayerException)
            {
                StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, cELayerException);
            }
            catch (PrinterSetException psException)
            {
                StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, psException);
            }
            catch (Exception e)
            {
                StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, e);
            }
            // The outcome is logged with bRes formatted into the message, whether the write
            // succeeded or failed.
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, string.Format(SetDateTimeTag.DecodeString(null, 6, 40858135, null), bRes));

            return bRes;
        }

        #endregion
    }
}
