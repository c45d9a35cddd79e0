/*
 * Handlers for the main window that drive a printer upgrade and the logo list, working on the
 * shared printerData, logoListBox and commPortSettings. UpgradePrinter initialises the port, runs
 * the upgrade and reports progress in a waiting window, turning known PrinterSetException codes
 * into a failed ReturnFunc with a message. BrowseUpgradeFile loads a package and either replaces
 * every logo with the package's bitmaps or inserts them at the selected position. ApplyLogoChanges
 * copies the pending logoItems into printerData once the user confirms. StartBackgroundOperation
 * checks the port settings, then runs ProcessWaitingOperation on a BackgroundWorker behind a modal
 * wait dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows.Markup;
using System.Xml.Serialization;
using System.Xml.Schema;
using TelveBex.Communication;
using TelveBex.Models;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using TelveBex.Views;
using TelveBex.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using PrinterUpgrade;
namespace TelveBex
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Never throws: every exception is caught and logged. Returns success only if both
        /// PrnCom_Init and PrnCom_UpgradePrinter finish without throwing. portSettings is passed by
        /// ref, so any change Init makes to it is used by the upgrade call that follows.
        /// </summary>
        private ReturnFunc UpgradePrinter(CommLayer commInterface, PSWFile upgradeFile, ref CommPortSettings portSettings, WaitingWindow waitingWindow,
            PSWComponents component)
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, SetDateTimeTag.DecodeNameString(1, 782118352, null, typeof(UIScanView.PositionChangedStockControlHeightDelegate)));
            // Default failure with no message, which is what remains after a communication error,
            // a general exception, or an error code not listed below.
            ReturnFunc result = new ReturnFunc(false);
            try
            {
                WaitingWindow.SetWaitingWindowText(waitingWindow, SetDateTimeTag.DecodeLiteral(null, 6, 1553387521), ConsoleManager.DecodeText(1057311288, 1, null), ConsoleManager.DecodeText(1057311295, 6, null));
                // Init must come before the upgrade call, because it prepares printerData and
                // portSettings for it. Between the two calls the waiting window text is updated.
                printerComm.PrnCom_Init(commInterface, ref printerData, ref portSettings);
                WaitingWindow.SetWaitingWindowText(waitingWindow, ConsoleManager.DecodeText(1057315563, 5, null), App.DecryptString(2, '\u009F', 8, 1812921540), ConsoleManager.DecodeText(1057311294, 7, null));
                printerComm.PrnCom_UpgradePrinter(commInterface, upgradeFile, portSettings, this, waitingWindow, component);
                result = new ReturnFunc(true);
            }
            catch (PridaRixException ex)
            {
                StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
            }
            catch (PrinterSetException ex)
            {
                // The codes are checked one at a time, and each match replaces result with a
                // failure carrying its own message. Only the customization-difference case adds an
                // Exclamation icon. All codes are logged afterwards.
                if (ex.CErrorCode == PrinterSetException.PrinterSetError.ERR_UPGRADENOTSUPPORTED)
                {
                    result = new ReturnFunc(false, SetDateTimeTag.DecodeLiteral(null, 4, 1553387706));
                }
                if (ex.CErrorCode == PrinterSetException.PrinterSetError.ERR_UPGRADEMODENOTSUPPORTED)
                {
                    result = new ReturnFunc(false, ConsoleManager.DecodeTextWide(689608235, 3, 9L));
                }
                if (ex.CErrorCode == PrinterSetException.PrinterSetError.ERR_UPGRADEPORTNOTSUPPORTED)
                {
                    result = new ReturnFunc(false, UiHelpers.DecodeString(null, 1, 1108682108));
                }
                if (ex.CErrorCode == PrinterSetException.PrinterSetError.ERR_PSWERROR)
                {
                    result = new ReturnFunc(false, BlackmarkAutosetTag.DecryptString(2L, 1070618012, 5, 5));
                }
                if (ex.CErrorCode == PrinterSetException.PrinterSetError.ERR_UPGRADESIGNATURE)
                {
                    result = new ReturnFunc(false, App.DecryptString(0, '\u000F', 15, 1812921563));
                }
                if (ex.CErrorCode == PrinterSetException.PrinterSetError.ERR_UPGRADEFAILDUETOCUSTOMIZATIONDIFF)
                {
                    result = new ReturnFunc(false, SetDateTimeTag.DecodeLiteral(null, 7, 1553387735), MessageBoxImage.Exclamation);
                }
                StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
            }
            catch (Exception ex2)
            {
                StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex2);
            }
            // Logs the final ReturnFunc on every path, success or failure, before it is returned.
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, string.Format(SetDateTimeTag.DecodeString(null, 5, 40858132, null), result));
            return result;
        }
        void OnToolsButtonToggled(object sender, EventArgs e)
        {
            // Only the checked state acts; it calls the preview toggle handler with null
            // arguments. Unchecking does nothing here.
            if (GridToggleButton.IsChecked)
            {
                OnPreviewToggleClick(null, null);
            }
        }
        void ApplyLogoChanges(object sender, RoutedEventArgs e)
        {
            // Does nothing when there are no pending logos or when the user does not answer Yes.
            if (logoItems == null)
            {
                return;
            }
            MessageBoxResult messageBoxResult = CustomMessageBox.ShowYesNo(UiHelpers.DecodeString(null, 0, 1108681986), ConsoleManager.DecodeTextObject(1145125100, sender, 8), MessageBoxImage.Question);
            if (messageBoxResult != MessageBoxResult.Yes)
            {
                return;
            }
            List<LogoItem> list = new List<LogoItem>();
            // Each element is passed through LogoItem.Clone, and the array goes through
            // Array.Clone as well. This means printerData.LogoItems is a new array that is not
            // shared with logoItems.
            for (int i = 0; i < logoItems.Length; i++)
            {
                LogoItem item = (LogoItem)logoItems[i].Clone();
                list.Add(item);
            }
            printerData.LogoItems = (LogoItem[])list.ToArray().Clone();
            // The list is cleared before RefreshPrinterState fills it again. The selection is then
            // reset to -1, meaning nothing is selected, and the preview image is refitted.
            logoListBox.ClearList();
            RefreshPrinterState(printerData, ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_LOGOS);
            logoListBox.SetSelectedIndex(-1);
            FitPreviewImage(null, null);
        }
        void StartBackgroundOperation(object sender, RoutedEventArgs e)
        {
            LogosLoader thisWindow = new LogosLoader();
            thisWindow.Owner = this;
            BackgroundWorker worker = new BackgroundWorker();
            thisWindow.WaitDialog = new WaitingWindow();
            thisWindow.WaitDialog.Owner = Application.Current.MainWindow;
            // The loader and the wait dialog are already created at this point. On null or invalid
            // settings the check logs, shows a warning and returns before any worker is started.
            if (commPortSettings == null || !commPortSettings.IsValid)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, ConsoleManager.DecodeTextWide(689608281, 4, 3L));
                CustomMessageBox.ShowOK(ConsoleManager.DecodeTextWide(689608277, 8, 0L), UiHelpers.DecodeString(null, 3, 1108682866), MessageBoxImage.Exclamation);
                return;
            }
            // Both handlers are attached before RunWorkerAsync. ProcessWaitingOperation receives
            // the wait dialog as its argument, and completion is routed to the loader's
            // OnLogosLoaded.
            worker.DoWork += new DoWorkEventHandler(ProcessWaitingOperation);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(thisWindow.OnLogosLoaded);
            worker.RunWorkerAsync(thisWindow.WaitDialog);
            // ShowDialog blocks this handler until the dialog closes, while the worker runs on a
            // background thread.
            thisWindow.WaitDialog.ShowDialog();
        }
        private void BrowseUpgradeFile(object sender, RoutedEventArgs e)
        {
            object error = null;
            string FileDialogFilter = GenericConst.FILE_DESCRIPTION_PSW_PFW_AND_MODULE;
            OpenFileDialog openDlg = new OpenFileDialog();
            openDlg.Filter = FileDialogFilter;
            openDlg.RestoreDirectory = true;
            if (openDlg.ShowDialog() != true)
            {
                return;
            }
            string path = openDlg.FileName;
            PSWFile upgradeFile = new PSWFile();
            List<string> warningList = new List<string>();
            try
            {
                // An exception here is swallowed, which leaves error null and so ends in the
                // failure message below. After that: a PrinterSetException is reported as
                // ERR_CRYPT or as a general error, a boxed false is a failure, and any other value
                // lets the import continue.
                error = LoadUpgradeFromFile(path, ref upgradeFile, ref warningList, false);
            }
            catch (Exception)
            {
            }
            if (error == null)
            {
                CustomMessageBox.ShowOK(SetDateTimeTag.DecodeNameString(8, 782118773, null, typeof(ReturnFunc)), UiHelpers.DecodeString(null, 5, 1108682868), MessageBoxImage.Hand);
                return;
            }
            // This is an exact type match, so a subclass of PrinterSetException is not handled by
            // this branch.
            if (error.GetType() == typeof(PrinterSetException))
            {
                PrinterSetException info = (PrinterSetException)error;
                if (info.CErrorCode == PrinterSetException.PrinterSetError.ERR_CRYPT)
                {
                    CustomMessageBox.ShowOK(App.DecryptString(2, '>', 5, 1812919867), UiHelpers.DecodeString(null, 2, 1108682867), MessageBoxImage.Hand);
                    return;
                }
                CustomMessageBox.ShowOK(App.DecryptString(7, '\u000B', 7, 1812919879), UiHelpers.DecodeString(null, 0, 1108682865), MessageBoxImage.Hand);
                return;
            }
            if (error.GetType() == typeof(bool) && !(bool)error)
            {
                CustomMessageBox.ShowOK(App.DecryptString(5, '\u00AD', 5, 1812919877), UiHelpers.DecodeString(null, 3, 1108682866), MessageBoxImage.Hand);
                return;
            }
            BitmapImage[] images = null;
            try
            {
                // A throw is treated the same as a null result. An empty array is shown only as an
                // information message.
                images = upgradeFile.GetBitmapsLogos();
            }
            catch (Exception)
            {
                images = null;
            }
            if (images == null)
            {
                CustomMessageBox.ShowOK(UiHelpers.DecodeString(null, 1, 1108682044), UiHelpers.DecodeString(null, 1, 1108682864), MessageBoxImage.Hand);
                return;
            }
            if (images.Length == 0)
            {
                CustomMessageBox.ShowOK(ConsoleManager.DecodeTextObject(1145125074, null, 6), BlackmarkAutosetTag.DecryptString(8L, 1070618216, 7, 0), MessageBoxImage.Asterisk);
                return;
            }
            // Yes replaces all logos and No inserts the package's logos. Any other answer leaves
            // the logo list unchanged.
            MessageBoxResult conf = CustomMessageBox.ShowYesNoTextChanged(App.DecryptString(0, '\u00D5', 8, 1812922154), ConsoleManager.DecodeText(1057315576, 2, null), MessageBoxImage.Question, SetDateTimeTag.DecodeLiteral(null, 7, 1553388406), XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(5, 1734060838, null));
            if (conf == MessageBoxResult.Yes)
            {
                // The count is read once before the loop, so index 0 is removed once for each
                // original logo. For example, with 3 logos there are three removals at 0, and then
                // the images are added starting at 0.
                int count = printerData.LogoItems.Length;
                for (int i = 0; i < count; i++)
                {
                    LogoItem.RemoveListElement(ref printerData, 0);
                }
                LogoItem.AddListElement(ref printerData, images, 0);
                RefreshPrinterState(printerData, ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_LOGOS);
                return;
            }
            if (conf != MessageBoxResult.No)
            {
                return;
            }
            // With no selection (-1), or with an index above the length, the images are appended
            // at the end. For example, with 4 logos and nothing selected the index becomes 4,
            // while selecting item 1 inserts the images before the current item 1.
            int index = logoListBox.GetSelectedIndex();
            if (index < 0)
            {
                index = printerData.LogoItems.Length;
            }
            if (index > printerData.LogoItems.Length)
            {
                index = printerData.LogoItems.Length;
            }
            LogoItem.AddListElement(ref printerData, images, index);
            RefreshPrinterState(printerData, ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_LOGOS);
        }
    }
}
