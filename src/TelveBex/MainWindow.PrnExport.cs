/*
 * Holds main-window handlers that export the printer's configuration bytes to a .prn file after a
 * password prompt, show the text value of the string setup item under the mouse, turn byte arrays
 * into text, and open drop-down menus beneath the main toolbar buttons. Export and the mouse-over
 * display both read the shared printerData; export passes it through printerComm to get the bytes.
 * Each menu opener marks its button selected, enables its menu, places it below the clicked button
 * and opens it. The settings and test menus then copy state from the window's own menu items into
 * theirs by position.
 */
namespace TelveBex
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using TelveBex.Models;
    using TelveBex.Tools;
    using TelveBex.Views;
    using TelveBex.Windows;
    using Microsoft.Win32;
    using TelveBex.Models.ToolsItems;
    using PrinterUpgrade;
    using XamlGeneratedNamespace;

    public partial class MainWindow : Window
    {
        /// <summary>
        /// Asks for the password and saves the data sent to the printer into a .prn file
        /// </summary>
        private void ExportPrnFile()
        {
            InputDialog passwordDialog = new InputDialog(GeneratedInternalTypeHelper.DecodeString(5, 1734061009, null), SetDateTimeTag.DecodeLiteral(null, 5, 1553387946), ConsoleManager.DecodeText(1057311290, 3, null));
            // The dialog is modal, so Answer is read only after the user closes it.
            passwordDialog.ShowDialog();
            string answer = passwordDialog.Answer;
            // An empty answer ends the export without any message.
            if (answer.Length == 0)
            {
                return;
            }
            // A wrong password also returns silently; only an exact, case-sensitive match with the
            // setup text goes on.
            if (answer != UiHelpers.LocalizedSetupText())
            {
                return;
            }

            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.DefaultExt = GenericConst.FILE_EXTENSION_PRN;
            saveDialog.Filter = GenericConst.FILE_DESCRIPTION_PRN;
            saveDialog.RestoreDirectory = true;
            // ShowDialog returns a nullable bool, so both false and null stop here.
            if (saveDialog.ShowDialog() != true)
            {
                return;
            }

            string fileName = saveDialog.FileName;
            // Building the data and writing the file share one try, so a failure in either shows
            // the same error box and no success box; File.WriteAllBytes creates or overwrites the
            // chosen file.
            try
            {
                byte[] data = printerComm.GetDataToPrinter(printerData);
                File.WriteAllBytes(fileName, data);
                CustomMessageBox.ShowOK(ConsoleManager.DecodeTextWide(689609754, 2, 6L), SetDateTimeTag.DecodeNameString(1, 782118730, null, typeof(ModuleFontData)), MessageBoxImage.Asterisk);
            }
            catch (Exception)
            {
                CustomMessageBox.ShowOK(ConsoleManager.DecodeText(1057309426, 6, null), UiHelpers.DecodeString(null, 1, 1108682864), MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Shows the value of the string setup item under the mouse, unless it is a password
        /// </summary>
        private void ValidateSetupItems()
        {
            try
            {
                // Only the first item that is under the mouse and has type 4 is handled; later
                // matches are ignored.
                SetupItemType[] items = printerData.SetupItems;
                for (int i = 0; i < items.Length; i++)
                {
                    SetupItemType item = items[i];
                    if (!GenericFunctions.IsMouseOverItem(item.Ui))
                    {
                        continue;
                    }
                    if (item.Type != 4)
                    {
                        continue;
                    }

                    // The cast assumes every type-4 item uses a UserControlDataTypeString; any
                    // other control throws, and the empty catch ends the method silently, as it
                    // does for any other error.
                    UserControlDataTypeString stringControl = (UserControlDataTypeString)item.Ui;
                    // Password-style items return without a message, so their value never appears
                    // on screen.
                    if (stringControl.CharsPassword)
                    {
                        return;
                    }

                    string value = (string)stringControl.SelectedValue;
                    CustomMessageBox.ShowOK(value, ConsoleManager.DecodeTextObject(1145120456, null, 1), MessageBoxImage.None);
                    return;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Formats the bytes as text, one by one or in pairs of two
        /// </summary>
        private string BuildDataString(byte[] data, bool asWords, bool highByteFirst = true)
        {
            // This starting text is what an empty array returns.
            string result = ConsoleManager.DecodeText(1057311289, 0, null);
            if (asWords)
            {
                // Stepping by two pairs bytes 0-1, 2-3 and so on; for {0x12, 0x34, 0x56} the pair
                // (0x12, 0x34) is written, then 0x56 alone through the one-byte format.
                for (int i = 0; i < data.Length; i += 2)
                {
                    // Only an odd-length array reaches this case, on its last byte, and it keeps
                    // data[i + 1] from reading past the end.
                    if (i == data.Length - 1)
                    {
                        result += string.Format(ConsoleManager.DecodeTextObject(1145120453, null, 5), data[i]);
                    }
                    else if (highByteFirst)
                    {
                        result += string.Format(ConsoleManager.DecodeTextObject(1145120443, null, 7), data[i], data[i + 1]);
                    }
                    else
                    {
                        // Same format as the line above with the bytes swapped, so {0x12, 0x34} is
                        // passed as 0x34, 0x12.
                        result += string.Format(ConsoleManager.DecodeTextObject(1145120443, null, 7), data[i + 1], data[i]);
                    }
                }
            }
            else
            {
                for (int i = 0; i < data.Length; i++)
                {
                    result += string.Format(ConsoleManager.DecodeTextObject(1145120450, null, 2), data[i]);
                }
            }
            return result;
        }

        private void OpenPrinterMenu(object sender, EventArgs e)
        {
            ContextMenu menu = ButtonsPrimary.FindResource(UiHelpers.DecodeString(null, 3, 1108682433)) as ContextMenu;
            // IsEnabled serves as an open marker: while the menu is enabled a second call does
            // nothing, so the menu is not reopened or moved.
            if (menu.IsEnabled)
            {
                return;
            }
            ButtonsPrimary.IsSelected(true);
            menu.IsEnabled = true;
            // The sender must be a UIMainButtons; any other sender throws InvalidCastException
            // here.
            menu.PlacementTarget = (UIMainButtons)sender;
            menu.Placement = PlacementMode.Bottom;
            menu.IsOpen = true;
        }

        private void OpenFontMenu(object sender, EventArgs e)
        {
            // Same steps as the printer menu, for the second main button.
            ContextMenu menu = MainButtonSecond.FindResource(GeneratedInternalTypeHelper.DecodeString(3, 1734060994, null)) as ContextMenu;
            if (menu.IsEnabled)
            {
                return;
            }
            MainButtonSecond.IsSelected(true);
            menu.IsEnabled = true;
            menu.PlacementTarget = (UIMainButtons)sender;
            menu.Placement = PlacementMode.Bottom;
            menu.IsOpen = true;
        }

        private void OnSettingsClicked(object sender, EventArgs e)
        {
            // Forwards to the connect handler with null arguments, so that handler must not rely
            // on sender or event data.
            OnConnectClick(null, null);
        }

        private void OpenSettingsMenu(object sender, EventArgs e)
        {
            ContextMenu menu = mainButtonsBottom.FindResource(SetDateTimeTag.DecodeNameString(0, 782115426, null, typeof(BlackmarkIntDataInfo.ImageRetType))) as ContextMenu;
            if (menu.IsEnabled)
            {
                return;
            }
            mainButtonsBottom.IsSelected(true);
            menu.IsEnabled = true;
            menu.PlacementTarget = (UIMainButtons)sender;
            menu.Placement = PlacementMode.Bottom;
            // After opening, items 0 to 5 are synced by position from the window's own menu items,
            // so the item order in the menu resource must match these indexes.
            menu.IsOpen = true;
            ((MenuItem)menu.Items[0]).IsEnabled = fontMenuItem.IsEnabled;
            ((MenuItem)menu.Items[0]).Visibility = fontMenuItem.Visibility;
            ((MenuItem)menu.Items[1]).IsEnabled = fontMenuItem2.IsEnabled;
            ((MenuItem)menu.Items[2]).Visibility = menuItemSave.Visibility;
            ((MenuItem)menu.Items[3]).Visibility = menuItemPrint.Visibility;
            ((MenuItem)menu.Items[4]).Visibility = calibrationMenuItem.Visibility;
            ((MenuItem)menu.Items[5]).IsEnabled = exitMenuItem.IsEnabled;
        }

        private void OpenTestMenu(object sender, EventArgs e)
        {
            ContextMenu menu = MainButtonFifth.FindResource(App.DecryptString(0, 'è', 6, 1812921079)) as ContextMenu;
            if (menu.IsEnabled)
            {
                return;
            }
            MainButtonFifth.IsSelected(true);
            menu.IsEnabled = true;
            menu.PlacementTarget = (UIMainButtons)sender;
            menu.Placement = PlacementMode.Bottom;
            // After opening, item 0 copies the check state and visibility of blackmarkMenuItem.
            menu.IsOpen = true;
            ((MenuItem)menu.Items[0]).IsChecked = blackmarkMenuItem.IsChecked;
            ((MenuItem)menu.Items[0]).Visibility = blackmarkMenuItem.Visibility;
            // Item 1 is collapsed when no videos are available or the operating system enum value
            // is below 5; nothing here makes it visible again, so otherwise it keeps its current
            // visibility.
            if (!VideosManager.SomethingAvailable || (int)OSManager.GetSystemVersion().OperatingSystem < 5)
            {
                ((MenuItem)menu.Items[1]).Visibility = Visibility.Collapsed;
            }
        }
    }
}
