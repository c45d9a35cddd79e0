/*
 * Handles the main window's editing and file actions. Toolbar clicks set the drawing tool or
 * colour on editableGridSetup, and arrow and operation buttons shift, invert or mirror its
 * pattern. The four file commands each pair a BackgroundWorker with a modal WaitingWindow. The
 * worker's completion handler closes that window, which ends the ShowDialog call, so each click
 * handler stays blocked until the background load or save is finished. The reading and writing
 * themselves happen in LoadFontFileInBackground, LoadCfnFontInBackground,
 * LoadModuleFromMemoryInBackground and SaveModuleInBackground.
 */
using TelveBex.Models;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using TelveBex.Views;
using PrinterUpgrade;
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using TelveBex.Communication;
using Microsoft.Win32;
using Custom.Tools.APIProxy.Message;
using System.Windows.Interop;
using TelveBex.Windows;
using System.Windows.Markup;

namespace TelveBex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private void OnDrawTypeButtonClick(object sender, MouseButtonEventArgs e)
        {
            // Acts like a radio group: every drawing button, importToolsButton included, is
            // unchecked and redrawn with Refresh(true), and then only the clicked one is checked.
            var buttonItem = sender as UIToolsButton;
            if (buttonItem == null) return;
            importToolsButton.IsChecked = false;
            importToolsButton.Refresh(true);
            toolsButton2.IsChecked = false;
            toolsButton2.Refresh(true);
            toolsButton3.IsChecked = false;
            toolsButton3.Refresh(true);
            toolsButton4.IsChecked = false;
            toolsButton4.Refresh(true);
            toolsButton5.IsChecked = false;
            toolsButton5.Refresh(true);
            buttonItem.IsChecked = true;
            buttonItem.Refresh(true);
            // Tag must hold integer text. A non-numeric Tag makes Convert.ToInt32 throw
            // FormatException, and a null Tag throws before that. The enum cast accepts any
            // integer, so each button's Tag has to match a DrawTypes member.
            int type = Convert.ToInt32(buttonItem.Tag.ToString());
            if (editableGridSetup != null) editableGridSetup.DrawType = (UIEditableGrid.DrawTypes)type;
        }

        private void OnColorTypeButtonClick(object sender, MouseButtonEventArgs e)
        {
            // Same radio pattern for the colour group, which also contains exportToolsButton. The
            // Tag value goes to ColorType as a raw integer, with no enum in between.
            var buttonItem = sender as UIToolsButton;
            if (buttonItem == null) return;
            exportToolsButton.IsChecked = false;
            exportToolsButton.Refresh(true);
            toolsButton6.IsChecked = false;
            toolsButton6.Refresh(true);
            toolsButton7.IsChecked = false;
            toolsButton7.Refresh(true);
            buttonItem.IsChecked = true;
            buttonItem.Refresh(true);
            int type = Convert.ToInt32(buttonItem.Tag.ToString());
            if (editableGridSetup != null) editableGridSetup.ColorType = type;
        }

        private void OnMoveArrowClick(object sender, MouseButtonEventArgs e)
        {
            var buttonItem = sender as UIToolsOpButtonArrow;
            if (buttonItem == null) return;
            // The step is fixed at 1 for every arrow. Tags 0 and 1 pass +1 and -1 as MoveData's
            // second argument, and tags 2 and 3 pass them as the first. For example, tag 1 calls
            // MoveData(0, -1). Any other tag does nothing.
            int moveBit = 1;
            int tag = Convert.ToInt32(buttonItem.Tag.ToString());
            if (tag == 0)
            {
                if (editableGridSetup != null) editableGridSetup.MoveData(0, moveBit);
            }
            else if (tag == 1)
            {
                if (editableGridSetup != null) editableGridSetup.MoveData(0, -moveBit);
            }
            else if (tag == 2)
            {
                if (editableGridSetup != null) editableGridSetup.MoveData(moveBit, 0);
            }
            else if (tag == 3)
            {
                if (editableGridSetup != null) editableGridSetup.MoveData(-moveBit, 0);
            }
        }

        private void OnInvertMirrorButtonClick(object sender, MouseButtonEventArgs e)
        {
            var buttonItem = sender as UIToolsOpButton;
            if (buttonItem == null) return;
            // Tag 0 inverts the data, 1 calls MirrowH and 2 calls MirrowV; other tags are ignored.
            // These are one-shot actions, so unlike the tool handlers no button's checked state
            // changes.
            int tag = Convert.ToInt32(buttonItem.Tag.ToString());
            if (tag == 0)
            {
                if (editableGridSetup != null) editableGridSetup.InvertData();
            }
            else if (tag == 1)
            {
                if (editableGridSetup != null) editableGridSetup.MirrowH();
            }
            else if (tag == 2)
            {
                if (editableGridSetup != null) editableGridSetup.MirrowV();
            }
        }

        private void OnOpenFileClick(object sender, RoutedEventArgs e)
        {
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            WaitingWindow waitingWindow = new WaitingWindow();
            // Logs the entry under the caller's name before any work starts.
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, SetDateTimeTag.DecodeNameString(0, 782118353, null, typeof(App.AppStartMode)));
            // The grid is disabled and cleared before the file dialog opens. If the user cancels,
            // the grid therefore stays empty and disabled.
            editableGridSetup.IsEnabled = false;
            editableGridSetup.ClearAll();
            // Hide, Close and then null, so the next load has to create a fresh window. The null
            // check covers the case where none was open.
            if (fontListWindow != null)
            {
                fontListWindow.Hide();
                fontListWindow.Close();
                fontListWindow = null;
            }
            if (cfnFont != null)
            {
                cfnFont.Hide();
                cfnFont.Close();
                cfnFont = null;
            }
            // Owning the waiting window by the main window keeps the modal dialog tied to it.
            waitingWindow.Owner = Application.Current.MainWindow;
            // Sets the waiting window's three texts from decoded strings before it is shown.
            WaitingWindow.SetWaitingWindowText(waitingWindow, XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(2, 1734061130, null), SetDateTimeTag.DecodeString(null, 3, 40860451, null), ConsoleManager.DecodeText(1057311293, 4, null));
            backgroundWorker.DoWork += new DoWorkEventHandler(LoadFontFileInBackground);
            // The BackgroundWorker was created on the UI thread, so this completion handler runs
            // there and can close the window. Closing it returns control from ShowDialog.
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(new FontSetupHandler { Waiter = waitingWindow, Owner = this }.CompleteFontSetup);
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = GenericConst.FILE_DESCRIPTION_PFW_AND_MODULE;
            ofd.RestoreDirectory = true;
            if (ofd.ShowDialog() == true)
            {
                string strFileName = ofd.FileName;
                // The file name reaches the worker as its argument. Starting the worker before
                // ShowDialog is safe in ordering terms: the completion handler is posted to the
                // dispatcher, so it cannot run until the dialog's message loop is already pumping.
                backgroundWorker.RunWorkerAsync(strFileName);
                waitingWindow.ShowDialog();
            }
            else
            {
                // With nothing loaded after a cancelled dialog, reset and print are turned off to
                // match the cleared grid.
                resetButton.IsEnabled = false;
                printButton.IsEnabled = false;
            }
        }
    
        private void OnOpenCfnFileClick(object sender, RoutedEventArgs e)
        {
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            WaitingWindow waitingWindow = new WaitingWindow();
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, SetDateTimeTag.DecodeNameString(3, 782118354, null, typeof(TelveBex.Tools.SetupItemText)));
            // Stores the current tool and switches drawing to NONE while the font loads. The
            // completion handler restores the tool once the worker finishes. Unlike the module
            // load, this path leaves the grid's content and fontListWindow as they are and only
            // replaces cfnFont.
            UIEditableGrid.DrawTypes drawTypeTemp = editableGridSetup.DrawType;
            editableGridSetup.DrawType = UIEditableGrid.DrawTypes.NONE;
            if (cfnFont != null)
            {
                cfnFont.Hide();
                cfnFont.Close();
                cfnFont = null;
            }
            waitingWindow.Owner = Application.Current.MainWindow;
            WaitingWindow.SetWaitingWindowText(waitingWindow, XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(3, 1734061131, null), SetDateTimeTag.DecodeString(null, 4, 40860452, null), ConsoleManager.DecodeText(1057311290, 3, null));
            backgroundWorker.DoWork += new DoWorkEventHandler(LoadCfnFontInBackground);
            // Runs on the UI thread after the worker completes, so assigning the grid property
            // there does not cross threads.
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(new CellSetupHandler { DrawMode = drawTypeTemp, Waiter = waitingWindow, Owner = this }.CompleteCellSetup);
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.DefaultExt = GenericConst.FILE_EXTENSION_CFN;
            ofd.Filter = GenericConst.FILE_DESCRIPTION_CFN;
            ofd.RestoreDirectory = true;
            if (ofd.ShowDialog() == true)
            {
                string strFileName = ofd.FileName;
                backgroundWorker.RunWorkerAsync(strFileName);
                waitingWindow.ShowDialog();
            }
            else
            {
                editableGridSetup.DrawType = drawTypeTemp;
            }
        }

        private void OnValidateAndRunClick(object sender, RoutedEventArgs e)
        {
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            WaitingWindow waitingWindow = new WaitingWindow();
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, SetDateTimeTag.DecodeNameString(6, 782118359, null, typeof(MainWindow.ViewOperation)));
            // Reading from the printer needs valid port settings. A null or invalid
            // commPortSettings only logs and shows an exclamation message box, and the grid and
            // windows stay untouched.
            if (commPortSettings == null || !commPortSettings.IsValid)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, ConsoleManager.DecodeTextWide(689608285, 0, 11L));
                CustomMessageBox.ShowOK(ConsoleManager.DecodeTextWide(689608282, 7, 1L), UiHelpers.DecodeString(null, 7, 1108682870), MessageBoxImage.Exclamation);
            }
            else
            {
                // Past the port check, the grid and open font windows are reset in the same way as
                // for a file load.
                editableGridSetup.IsEnabled = false;
                editableGridSetup.ClearAll();
                if (fontListWindow != null)
                {
                    fontListWindow.Hide();
                    fontListWindow.Close();
                    fontListWindow = null;
                }
                if (cfnFont != null)
                {
                    cfnFont.Hide();
                    cfnFont.Close();
                    cfnFont = null;
                }
                waitingWindow.Owner = Application.Current.MainWindow;
                backgroundWorker.DoWork += new DoWorkEventHandler(LoadModuleFromMemoryInBackground);
                backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(new DeviceSetupHandler { Waiter = waitingWindow, Owner = this }.CompleteDeviceSetup);
                // Here the worker receives the waiting window itself rather than a file name, and
                // no text is set on it beforehand.
                backgroundWorker.RunWorkerAsync(waitingWindow);
                waitingWindow.ShowDialog();
            }
        }

        private void OnSaveFileClick(object sender, RoutedEventArgs e)
        {
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            WaitingWindow waitingWindow = new WaitingWindow();
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, SetDateTimeTag.DecodeNameString(1, 782118352, null, typeof(PswUpgradePrinter.ConfirmationContext)));
            // Runs UpdateLastcharFont first, before the waiting window or the dialog appear, so
            // its effect is in place before the save worker starts. It is called even if the user
            // then cancels.
            UpdateLastcharFont();
            waitingWindow.Owner = Application.Current.MainWindow;
            WaitingWindow.SetWaitingWindowText(waitingWindow, ConsoleManager.DecodeTextWide(689608273, 2, 12L), SetDateTimeTag.DecodeString(null, 2, 40860450, null), ConsoleManager.DecodeText(1057311289, 0, null));
            backgroundWorker.DoWork += new DoWorkEventHandler(SaveModuleInBackground);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(new CheckResultHandler { Waiter = waitingWindow, Owner = this }.CompleteCheckResult);
            SaveFileDialog sfd = new SaveFileDialog();
            // DefaultExt adds the module extension when the user types a name without one. The
            // chosen path becomes the save worker's argument.
            sfd.DefaultExt = GenericConst.FILE_EXTENSION_MODULE;
            sfd.Filter = GenericConst.FILE_DESCRIPTION_MODULE;
            sfd.RestoreDirectory = true;
            if (sfd.ShowDialog() == true)
            {
                string strFileName = sfd.FileName;
                // Cancelling the dialog skips both the worker and the waiting window, so nothing
                // is written.
                backgroundWorker.RunWorkerAsync(strFileName);
                waitingWindow.ShowDialog();
            }
        }
    }
}
