/*
 * Handles the main window's menu actions: exporting printer data, showing or hiding settings
 * linked to other settings, and utility commands. The export handler reads a tag from the sender
 * to choose a text file, a packed file, or a packed file with user-picked sections. It then asks
 * for a file name and passes the file type, name, printer data and section flags as one list to a
 * background worker, while a modal waiting window blocks the UI until the worker completes. The
 * link handler scans printerData.SetupLinkItems for links from the changed list item and applies
 * each link's found or fail operation through ViewElementById, which resizes a row or changes a
 * single control. The remaining handlers shut down, open dialogs, save log verbosity to the
 * registry and copy the status text.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Microsoft.Win32;
using TelveBex.Models;
using TelveBex.Communication;
using TelveBex.Views;
using TelveBex.Windows;
using TelveBex.Tools;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using Custom.Tools.APIProxy.Message;
using TelveBex.Models.ToolsItems;
using TelveBex.Events;
using PrinterUpgrade;
using XamlGeneratedNamespace;

namespace TelveBex
{
    /// <summary>
    /// Logica di interazione per MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Selects the type of elements and executes a Save Dialog.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnExportClick(object sender, RoutedEventArgs e)
        {
            // The tag sets these two flags; when both stay false the export is a plain text file.
            bool bSelectFields = false;
            bool bPackedFile = false;
            // For every tag, one of the two blocks below runs and overwrites these starting filter
            // values and nFileType.
            String strFltrExtens = ConsoleManager.DecodeText(1057311288, 1, null);
            String strFltrDesc = ConsoleManager.DecodeText(1057311289, 0, null);
            ExportToFile.ExportToFileType nFileType;
            SaveFileDialog saveFileDialog;
          
            nFileType = ExportToFile.ExportToFileType.EXPORTFILE_NONE;
            // The section flags below are changed on this object, which is what the worker finally
            // receives.
            ProtocollDataAvailable DataAvailable = new ProtocollDataAvailable(printerData.ProtDataAvailable);
            // This default tag is used when the sender is neither a menu item nor a string.
            String hdr = ConsoleManager.DecodeText(1057311290, 3, null);

            // Menu items carry the tag in Tag, which must hold a string or null or the cast
            // throws; a string sender lets code start an export with a tag directly.
            if ( sender is MenuItem )
            {
                MenuItem itm = (MenuItem)sender;
                hdr = (String)itm.Tag;
            }
            else if (sender is String)
            {
                hdr = (String)sender;
            }

            // Any tag other than these two, including the default, leads to a text export.
            if (hdr == BlackmarkAutosetTag.DecryptString(12L, 1070618020, 1, 15))
            {
                bSelectFields = true;
            }
            else if (hdr == UiHelpers.DecodeString(null, 5, 1108682098))
            {
                bPackedFile = true;
            }
                      
            // Clears every section flag except setup and optional features. For a packed file
            // without field selection both blocks run, so by the time the flags are copied below
            // only setup and optional-feature data can still be marked for saving.
            if (!bSelectFields)
            {
                // extension filter
                nFileType = ExportToFile.ExportToFileType.EXPORTFILE_TXT;
                strFltrExtens = GenericConst.FILE_EXTENSION_TXT;
                strFltrDesc = GenericConst.FILE_DESCRIPTION_TXT;

                DataAvailable.LogoDataAvailable = false;
                DataAvailable.AFontsDataAvailable = false;
                DataAvailable.ALogosDataAvailable = false;
                DataAvailable.BlackmarkIntAvailable = false;
                DataAvailable.FontsDataAvailable = false;
                DataAvailable.StatusPrinterAvailable = false;
                DataAvailable.ToolsAvailable = false;
                DataAvailable.UpgradeModulesAvailable = false;
                DataAvailable.UpgradePrinterAvailable = false;
            }

            // Copies each available flag to its matching save flag. Together with the block above,
            // these copies decide which sections the worker is given.
            if (bSelectFields || bPackedFile)
            {
                // extension filter
                nFileType = ExportToFile.ExportToFileType.EXPORTFILE_ZPD;
                strFltrExtens = GenericConst.FILE_EXTENSION_ZPD;
                strFltrDesc = GenericConst.FILE_DESCRIPTION_ZPD;
                DataAvailable.SetupDataToSave = DataAvailable.SetupDataAvailable;
                DataAvailable.LogoDataToSave = DataAvailable.LogoDataAvailable;
                DataAvailable.UpgradePrinterToSave = DataAvailable.UpgradePrinterAvailable;
                DataAvailable.UpgradeModulesToSave = DataAvailable.UpgradeModulesAvailable;
                DataAvailable.FontsDataToSave = DataAvailable.FontsDataAvailable;
                DataAvailable.ToolsToSave = DataAvailable.ToolsAvailable;
                DataAvailable.StatusPrinterToSave = DataAvailable.StatusPrinterAvailable;
                DataAvailable.BlackmarkIntToSave = DataAvailable.BlackmarkIntAvailable;
                DataAvailable.OptFeatToSave = DataAvailable.OptFeatAvailable;
                DataAvailable.AFontsDataToSave = DataAvailable.AFontsDataAvailable;
                DataAvailable.ALogosDataToSave = DataAvailable.ALogosDataAvailable;
            }

            if (bSelectFields)
            {
                // Modal; only an explicit true result continues. Cancelling or closing returns
                // before any file dialog or worker is created.
                SelLoadSaveFieldsWindow mySaveFields = new SelLoadSaveFieldsWindow(BlackmarkAutosetTag.DecryptString(15L, 1070618017, 2, 1), DataAvailable, SelLoadSaveFieldsWindow.DEFAULTFIELD.NONE);
                mySaveFields.ShowDialog();
                if (mySaveFields.DialogResult.HasValue && mySaveFields.DialogResult.Value)
                {
                    // The window's flags replace the locally built ones completely.
                    DataAvailable = mySaveFields.DataFromUIAvailable;
                }
                else
                {
                    return; // operation aborted
                }
            }

            // printerData is passed by ref, so this call may replace the field itself; the list
            // built below reads the field after it returns.
            LoadSetupItems(ref printerData);

            BackgroundWorker operationworker = new BackgroundWorker();

            // modal to show waiting for disk writing
            WaitingWindow wW = new WaitingWindow();
            // Owning it to the main window keeps the waiting window above it while the export
            // runs.
            wW.Owner = Application.Current.MainWindow;
            WaitingWindow.SetWaitingWindowText(wW, SetDateTimeTag.DecodeNameString(7, 782116307, null, typeof(MainWindowFunction)), SetDateTimeTag.DecodeString(null, 1, 40860449, null), ConsoleManager.DecodeText(1057311294, 7, null));

            // Both handlers are attached before RunWorkerAsync, so the completion handler is in
            // place when the worker finishes.
            operationworker.DoWork += new DoWorkEventHandler(ExportFileInBackground);
            operationworker.RunWorkerCompleted += wW.CloseAfterWait;

            // Set the file save dlg parameters
            saveFileDialog = new SaveFileDialog();
            saveFileDialog.DefaultExt = strFltrExtens;
            saveFileDialog.Filter = strFltrDesc;            // Filter files by extension
            saveFileDialog.RestoreDirectory = true;
            // A null or false result counts as cancel at the next line; the worker then never
            // starts and the waiting window is never shown.
            Nullable<bool> dlgResult = saveFileDialog.ShowDialog();

            if (dlgResult ?? false)
            {
                String filename = saveFileDialog.FileName;

                // any paramter to pass to the worker
                List<Object> genericList = new List<Object>();
                // ExportFileInBackground gets this list as its argument, so keep this order (type,
                // file name, printer data, flags) in step with it.
                genericList.Add(nFileType);
                genericList.Add(filename);
                genericList.Add(printerData);
                genericList.Add(DataAvailable);
            
                operationworker.RunWorkerAsync(genericList);

                // Blocks this handler until the completion handler wired above closes the window.
                wW.ShowDialog();
            }
        }

        /// <summary>
        /// Find event for corresponding UI Object ID
        /// </summary>
        /// <param name="iD">the corresponding ID</param>
        /// <param name="bRow">pass true or false to handle the UI or its row</param>
        /// <param name="vShow">pass ViewOperation to select the type of operations to execute on element</param>
        public void ViewElementById(UInt64 iD, Boolean bRow, ViewOperation vShow)
        {
            int Index;
            SetupItemType itm;

            // Linear scan over the items; only the first item with a matching id is changed, and
            // an id with no match changes nothing.
            for (Index = 0; Index < printerData.SetupItems.Length; Index++)
            {
                itm = printerData.SetupItems[Index];
                if (itm.Id != iD)
                {
                    continue;
                }

                // With bRow, SHOW restores the row to PRNSETT_ROWHEIGHT pixels; without bRow it
                // makes just the control visible. Any other ViewOperation value changes nothing
                // but still ends the scan.
                if (vShow == ViewOperation.SHOW)
                {
                    if (bRow)
                    {
                        itm.Ui.IsEnabled = true;
                        itm.UiRow.IsEnabled = true;
                        itm.UiRow.Height = new GridLength((double)GenericConst.PRNSETT_ROWHEIGHT, GridUnitType.Pixel);
                    }
                    else
                    {
                        itm.Ui.IsEnabled = true;
                        itm.Ui.Visibility = Visibility.Visible;
                    }
                }
                else if (vShow == ViewOperation.HIDE)
                {
                    if (bRow)
                    {
                        // Hiding a row collapses its height to zero but leaves the control
                        // enabled, so a later SHOW only has to restore the height.
                        itm.Ui.IsEnabled = true;
                        itm.UiRow.IsEnabled = true;
                        itm.UiRow.Height = new GridLength(0d, GridUnitType.Pixel);
                    }
                    else
                    {
                        itm.Ui.IsEnabled = true;
                        itm.Ui.Visibility = Visibility.Collapsed;
                    }
                }
                else if (vShow == ViewOperation.DISABLE)
                {
                    if (bRow)
                    {
                        // DISABLE keeps the row at full height and greys out only the control;
                        // UiRow.IsEnabled is left as it was.
                        itm.Ui.IsEnabled = false;
                        itm.UiRow.Height = new GridLength((double)GenericConst.PRNSETT_ROWHEIGHT, GridUnitType.Pixel);
                    }
                    else
                    {
                        itm.Ui.IsEnabled = false;
                        itm.Ui.Visibility = Visibility.Visible;
                    }
                }
                return;
            }
        }

        /// <summary>
        /// handles event, less switcher about existence of external event(UpdateCompleted) to PSET
        /// </summary>
        /// <param name="sender">a specific object</param>
        /// <param name="sitem">event generic id, value</param>
        public void ViewElementChangesValueEvent(Object sender, GenericEventArgs sitem) 
        {
            // Without any links there is nothing to show or hide.
            if (printerData.SetupLinkItems == null) return;

            UInt64 ID = 0;  
            UInt64 ID_SRC = 0;               // UI ID source (should be an "RadioButton", but could be another item also)
            int nValue = 0;                 // find value to compare event's one
            SetupItemTypeList itm;

            // Only a list item supplies the source id and value, and ObjectMessage2 must then be a
            // boxed Int32 or the cast throws. Other senders leave both at 0, so only links with
            // IdSrc 0 match, checked against value 0.
            if (sitem.ObjectMessage1 is SetupItemTypeList)
            {
                itm = (SetupItemTypeList)sitem.ObjectMessage1;
                nValue = (Int32)sitem.ObjectMessage2;
                ID_SRC = itm.Id;
            }

            // Collects every destination linked to the source; it is used only to return early
            // when there are none.
            List<UInt64> ListToViewNorFound = new List<UInt64>();
            List<UInt64> ListToViewFound = new List<UInt64>();
            List<int> ListToViewFailLinkIndex = new List<int>();

            int i = 0;
            SetupItemLink itmToCheck;
            while (i < printerData.SetupLinkItems.Length)        // verify for correct id (also only for radiobtn)
            {
                itmToCheck = printerData.SetupLinkItems[i];
               
                // find for the RadioButtons
                if (itmToCheck.IdSrc == ID_SRC)
                {
                    ID = itmToCheck.IdDst;
                    ListToViewNorFound.Add(ID);

                    // Example: links (5→9, value 1, found SHOW) and (5→9, value 2, fail HIDE) with
                    // value 1 show item 9. The second link fails, but 9 is already in the found
                    // list, so it is not hidden afterwards.
                    if (nValue == itmToCheck.ValueToCheck)
                    {
                        ViewElementById(ID, true, itmToCheck.ViewFoundOp);

                        // filling lists for successive operations...
                        ListToViewFound.Add(ID);
                    }
                    else
                    {
                        // Failing links are only recorded here, so that a destination shown by any
                        // matching link can be spared in the next pass.
                        ListToViewFailLinkIndex.Add(i);
                    }
                }
                i++;
            }

            if (ListToViewNorFound.Count <= 0) return;

            // elements already shown by another link are not hidden again
            List<int> ListToViewFailLinkIndex2 = new List<int>();
            // Keeps only failing links whose destination no matching link has shown.
            foreach (int Indx in ListToViewFailLinkIndex)
            {
                SetupItemLink itmLink = printerData.SetupLinkItems[Indx];
                if (!ListToViewFound.Contains(itmLink.IdDst))
                {
                    ListToViewFailLinkIndex2.Add(Indx);
                }
            }

            foreach (int Indx in ListToViewFailLinkIndex2)
            {
                SetupItemLink itm2 = printerData.SetupLinkItems[Indx];
                ID = itm2.IdDst;
                // This repeats the test that put the index in the list, so it holds for every
                // entry.
                if (nValue != itm2.ValueToCheck)
                {
                    ViewElementById(ID, true, itm2.ViewFailOp);
                }
            }
        }
        
        /// <summary>
        /// Handles the Exit of PrinterSet Software
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnExitClick(object sender, RoutedEventArgs e)
        {
            // Ends the application, including any other open windows.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Shows the About box of PrinterSet Software
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnAboutClick(object sender, RoutedEventArgs e)
        {  
            // Logs the request before the dialog opens.
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, SetDateTimeTag.DecodeLiteral(null, 7, 1553387640));
            // The about box gets this window and runs modally until it is closed.
            AboutBox AB = new AboutBox(this);
            AB.ShowDialog();
        }

        /// <summary>
        /// Shows the video list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnVideoListClick(object sender, RoutedEventArgs e)
        {
            // Window size comes from the constants; the call blocks until the list is closed.
            VideoList videoList = new VideoList(GenericConst.VIDEOLIST_WINDOWS_WIDTH, GenericConst.VIDEOLIST_WINDOWS_HEIGHT);
            videoList.ShowDialog();
        }

        /// <summary>
        /// Handles the log verbosity option of PrinterSet Software
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnVerbosityChanged(object sender, RoutedEventArgs e)
        {
            // Attached only to menu items; IsChecked is read as the new state.
            MenuItem Itm = (MenuItem)sender;
            if (Itm.IsChecked) 
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, GeneratedInternalTypeHelper.DecodeString(4, 1734060830, null));
                // Checked stores CompletedState, unchecked stores DefaultState, and
                // blackmarkMenuItem follows the same check state.
                this.registryKeys.RegKeyVerbosity = FileCleaner.CompletedState;
                blackmarkMenuItem.IsChecked = true;
            }
            else
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, GeneratedInternalTypeHelper.DecodeString(3, 1734060810, null));
                this.registryKeys.RegKeyVerbosity = FileCleaner.DefaultState;
                blackmarkMenuItem.IsChecked = false;
            }
            // The registry is written first, and the logger threshold is then taken from the same
            // value, so the saved level and the active level agree.
            this.registryKeys.RegistryKeysWrite();
            StatusLogger.Threshold = (byte)this.registryKeys.RegKeyVerbosity;
        }

        /// <summary>
        /// Handles the Copy to Clipboard of the Status Bar text.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnCopyClick(object sender, RoutedEventArgs e)
        {
            // Uses e.Source rather than sender, so the item that raised the event is the one whose
            // tag is tested.
            MenuItem Itm = (MenuItem)e.Source;
            String strTxt;

            // Only a menu item with this tag copies; any other tag leaves the clipboard untouched.
            if ((String)Itm.Tag == SetDateTimeTag.DecodeLiteral(null, 8, 1553391410))
            {
                strTxt = this.InfoTextBlock.Text;
                // The clipboard is cleared before the status text is written to it.
                System.Windows.Clipboard.Clear();
                System.Windows.Clipboard.SetText(strTxt);
            }
        }
    }
}
