/*
 * Handles the font-list events of the main window, where three lists hold TTF fonts by file name,
 * TTF fonts by ID and soft fonts by ID. Each handler works out which list it is for by comparing a
 * Tag string with the Tag of each list, then maps that list to an AFontsType. Every change is made
 * to the shared printerData field through AFontsDataInfo or by setting item properties directly.
 * After each change, RefreshPrinterState is called with DTYPE_AFONTS so the display matches the
 * data. The dragIndex field links the start of a drag with this drop handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TelveBex.Communication;
using TelveBex.Models;
using TelveBex.Views;
using TelveBex.Windows;
using Custom.Tools;
using Custom.Tools.APIProxy.Message;
using Microsoft.Win32;

namespace TelveBex
{
    public partial class MainWindow : Window
    {
        #region WindowEventHandlerAfonts

        // Event Handler UserControl Drag & Drop
        private void OnFontFilesDropped(object b, EventArgs c)
        {
            // NONE stays in place only when the sender's Tag matches none of the three lists.
            AFontsDataInfo.AFontsType fontsType = AFontsDataInfo.AFontsType.NONE;
            UserControlListBoxFonts fontsList = null;
            int fileIndex = 0;
            DragEventArgs dragArgs = (DragEventArgs)c;
            
            // The sender is matched by the text of its Tag. Each list control must therefore carry
            // a distinct Tag for the right font type to be picked.
            if (((ListBox)b).Tag.ToString().CompareTo(FirstFontsList.Tag.ToString()) == 0)
            {
                fontsType = AFontsDataInfo.AFontsType.TTF_FILENAME;
                fontsList = FirstFontsList;
            }
            else if (((ListBox)b).Tag.ToString().CompareTo(SecondFontsList.Tag.ToString()) == 0)
            {
                fontsType = AFontsDataInfo.AFontsType.TTF_ID;
                fontsList = SecondFontsList;
            }
            else if (((ListBox)b).Tag.ToString().CompareTo(SoftFontIdList.Tag.ToString()) == 0)
            {
                fontsType = AFontsDataInfo.AFontsType.SOFTFONTS_ID;
                fontsList = SoftFontIdList;
            }

            // The drop position comes from the target list. It is used both as the insert point
            // for new files and as the target slot for a move.
            int dropPosition = fontsList.GetDropPosition();
            // A dragIndex of -1 means no drag started inside a list, so the drop is treated as
            // files coming from outside. Any other value is the source index of an item being
            // dragged within the list.
            if (dragIndex == -1)
            {
                List<string> fileList = new List<string>();
                // FileDrop data is an array of full paths for the files and folders dropped
                // together.
                string[] droppedFiles = (string[])dragArgs.Data.GetData(DataFormats.FileDrop, false);
                // Data that is not a file list gives null, and nothing is added.
                if (droppedFiles == null)
                    droppedFiles = new string[0];

                for (fileIndex = 0; fileIndex < droppedFiles.Length; fileIndex++)
                {
                    string filePath = droppedFiles[fileIndex];
                    // A dropped folder adds only the files directly inside it. Subfolders are not
                    // searched, and their paths are not added as entries.
                    if (Directory.Exists(filePath))
                        fileList.AddRange(Directory.GetFiles(filePath));
                    else
                        fileList.Add(filePath);
                }

                // Sorting gives one ordering for a mixed drop. For example, dropping folder F,
                // which holds b.ttf and a.ttf, together with file c.ttf inserts F\a.ttf, F\b.ttf
                // and then c.ttf, as long as c.ttf sorts after the folder path.
                fileList.Sort();
                AFontsDataInfo.AddListElement(ref printerData, fileList.ToArray(), dropPosition, fontsType);
                RefreshPrinterState(printerData, ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_AFONTS);
            }
            else
            {
                // Dropping an item back onto its own position changes nothing, so no data is
                // changed and no refresh is done.
                if (dragIndex != dropPosition)
                {
                    AFontsDataInfo.MoveListElement(ref printerData, dragIndex, dropPosition, fontsType);
                    RefreshPrinterState(printerData, ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_AFONTS);
                }
            }
            // Resetting dragIndex makes sure the next drop counts as a file drop unless a new
            // in-list drag sets it again.
            dragIndex = -1;
            // Activate brings this window to the front, which matters when files are dragged in
            // from another application.
            Activate();
        }

        // UserControlListBox Mouse Double Click Event Handler
        private void OnEditFontInformation(object b, EventArgs c)
        {
            AFontsDataInfo.AFontsType fontsType = AFontsDataInfo.AFontsType.NONE;
            UserControlListBoxFonts fontsList = null;
            int fontCount = 0;

            // These flags tell the dialog whether it edits a file-name font or an ID font. Both ID
            // lists set the same flags.
            bool isFilenameFont = false;
            bool isIdFont = false;
            if (((ListBox)b).Tag.ToString().CompareTo(FirstFontsList.Tag.ToString()) == 0)
            {
                fontsType = AFontsDataInfo.AFontsType.TTF_FILENAME;
                fontsList = FirstFontsList;
                // A null array counts as an empty list, so fontCount is 0 and the loop below is
                // skipped.
                fontCount = (printerData.AFontsData.AFontsTTFFilename != null) ? printerData.AFontsData.AFontsTTFFilename.Length : 0;
                isFilenameFont = true;
                isIdFont = false;
            }
            else if (((ListBox)b).Tag.ToString().CompareTo(SecondFontsList.Tag.ToString()) == 0)
            {
                fontsType = AFontsDataInfo.AFontsType.TTF_ID;
                fontsList = SecondFontsList;
                fontCount = (printerData.AFontsData.AFontsTTFID != null) ? printerData.AFontsData.AFontsTTFID.Length : 0;
                isFilenameFont = false;
                isIdFont = true;
            }
            else if (((ListBox)b).Tag.ToString().CompareTo(SoftFontIdList.Tag.ToString()) == 0)
            {
                fontsType = AFontsDataInfo.AFontsType.SOFTFONTS_ID;
                fontsList = SoftFontIdList;
                fontCount = (printerData.AFontsData.AFontsSoftFontID != null) ? printerData.AFontsData.AFontsSoftFontID.Length : 0;
                isFilenameFont = false;
                isIdFont = true;
            }

            // A negative index means nothing is selected, and the double click is then ignored.
            int selectedIndex = fontsList.GetSelectedIndex();
            if (selectedIndex >= 0)
            {
                if (selectedIndex > fontCount)
                    return;

                List<string> fontNames = new List<string>();
                List<ulong> fontIds = new List<ulong>();
                AFontsItem selectedItem = null;
                // The loop puts the selected entry aside and collects the names or IDs of every
                // other entry in the same list. For example, with three ID fonts and the second
                // one selected, selectedItem is element 1 and fontIds holds the IDs of elements 0
                // and 2.
                if (fontCount > 0)
                {
                    for (int index = 0; index < fontCount; index++)
                    {
                        if (index == selectedIndex)
                        {
                            switch (fontsType)
                            {
                                case AFontsDataInfo.AFontsType.TTF_FILENAME:
                                    selectedItem = printerData.AFontsData.AFontsTTFFilename[index];
                                    break;
                                case AFontsDataInfo.AFontsType.TTF_ID:
                                    selectedItem = printerData.AFontsData.AFontsTTFID[index];
                                    break;
                                case AFontsDataInfo.AFontsType.SOFTFONTS_ID:
                                    selectedItem = printerData.AFontsData.AFontsSoftFontID[index];
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            switch (fontsType)
                            {
                                case AFontsDataInfo.AFontsType.TTF_FILENAME:
                                    // The file-name list passes FontName values to the dialog,
                                    // while the edit below writes Filename.
                                    fontNames.Add(printerData.AFontsData.AFontsTTFFilename[index].FontName);
                                    break;
                                case AFontsDataInfo.AFontsType.TTF_ID:
                                    fontIds.Add(printerData.AFontsData.AFontsTTFID[index].FontId);
                                    break;
                                case AFontsDataInfo.AFontsType.SOFTFONTS_ID:
                                    fontIds.Add(printerData.AFontsData.AFontsSoftFontID[index].FontId);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }

                // These two printer capabilities are passed to the dialog. The external-storage
                // flag also decides further down whether the storage setting is written back.
                bool externalStorage = printerData.ProtDataAvailable.ExternalStorageAvailable;
                bool longFilename = printerData.ProtDataAvailable.LongFilenameSupported;
                SetAFontInformationsWindow infoWindow = new SetAFontInformationsWindow(selectedItem, fontNames.ToArray(), fontIds.ToArray(), externalStorage, longFilename, isFilenameFont, isIdFont);
                // ShowDialog blocks until the dialog closes. Only a result of true, the accepted
                // case, writes values back; a cancel or close leaves printerData unchanged.
                bool? dialogResult = infoWindow.ShowDialog();
                if (dialogResult == true)
                {
                    // Only the field that matches the list type is changed: Filename for the
                    // file-name list, FontId for both ID lists.
                    if (fontsType == AFontsDataInfo.AFontsType.TTF_FILENAME)
                        printerData.AFontsData.AFontsTTFFilename[selectedIndex].Filename = infoWindow.FontFilename;
                    else if (fontsType == AFontsDataInfo.AFontsType.TTF_ID)
                        printerData.AFontsData.AFontsTTFID[selectedIndex].FontId = infoWindow.FontID;
                    else if (fontsType == AFontsDataInfo.AFontsType.SOFTFONTS_ID)
                        printerData.AFontsData.AFontsSoftFontID[selectedIndex].FontId = infoWindow.FontID;

                    // Storage is written only when the printer reports external storage. Otherwise
                    // the entry keeps the storage value it had before.
                    if (externalStorage == true)
                    {
                        if (fontsType == AFontsDataInfo.AFontsType.TTF_FILENAME)
                            printerData.AFontsData.AFontsTTFFilename[selectedIndex].Storage = infoWindow.FontStorage;
                        else if (fontsType == AFontsDataInfo.AFontsType.TTF_ID)
                            printerData.AFontsData.AFontsTTFID[selectedIndex].Storage = infoWindow.FontStorage;
                        else if (fontsType == AFontsDataInfo.AFontsType.SOFTFONTS_ID)
                            printerData.AFontsData.AFontsSoftFontID[selectedIndex].Storage = infoWindow.FontStorage;
                    }
                    RefreshPrinterState(printerData, ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_AFONTS);
                }
            }
        }

        // Event Handler Del Key Pushed
        private void OnFontListKeyDown(object b, EventArgs c)
        {
            AFontsDataInfo.AFontsType fontsType = AFontsDataInfo.AFontsType.NONE;
            UserControlListBoxFonts fontsList = null;
            // Unlike the other handlers, this one finds the list from the Tag of the selected tab
            // rather than from the sender. Each tab's Tag must therefore equal the Tag of the list
            // it contains.
            TabItem selectedTab = (TabItem)MainTabs.SelectedItem;
            int fontCount = 0;

            if (selectedTab.Tag.ToString().CompareTo(FirstFontsList.Tag.ToString()) == 0)
            {
                fontsType = AFontsDataInfo.AFontsType.TTF_FILENAME;
                fontsList = FirstFontsList;
                fontCount = (printerData.AFontsData.AFontsTTFFilename != null) ? printerData.AFontsData.AFontsTTFFilename.Length : 0;
            }
            else if (selectedTab.Tag.ToString().CompareTo(SecondFontsList.Tag.ToString()) == 0)
            {
                fontsType = AFontsDataInfo.AFontsType.TTF_ID;
                fontsList = SecondFontsList;
                fontCount = (printerData.AFontsData.AFontsTTFID != null) ? printerData.AFontsData.AFontsTTFID.Length : 0;
            }
            else if (selectedTab.Tag.ToString().CompareTo(SoftFontIdList.Tag.ToString()) == 0)
            {
                fontsType = AFontsDataInfo.AFontsType.SOFTFONTS_ID;
                fontsList = SoftFontIdList;
                fontCount = (printerData.AFontsData.AFontsSoftFontID != null) ? printerData.AFontsData.AFontsSoftFontID.Length : 0;
            }

            // Keys other than Delete pass through with no effect, though the list lookup above
            // still runs for every key press.
            if (((KeyEventArgs)c).Key == Key.Delete)
            {
                // Delete works only on the selected entry. With no selection the index is negative
                // and nothing is removed.
                int selectedIndex = fontsList.GetSelectedIndex();
                if (selectedIndex >= 0)
                {
                    if (selectedIndex > fontCount)
                        return;

                    // The entry is removed through AFontsDataInfo by index, inside the array that
                    // matches fontsType.
                    AFontsDataInfo.RemoveListElement(ref printerData, selectedIndex, fontsType);
                    RefreshPrinterState(printerData, ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_AFONTS);
                }
            }
        }
        #endregion

        #region WindowEventHandlerTools
        // Tools menu item click
        private void OnMenuItemClick(object b, EventArgs c)
        {
            // Each tools menu item sends its action through its string Tag. The Tag is compared
            // with values produced by decode calls, so the match depends on those calls.
            string menuTag = (string)((MenuItem)b).Tag;
            // A match here starts the font import. The next comparison starts font deletion, and
            // both are called with null arguments.
            if (menuTag.CompareTo(Models.ToolsItems.SetDateTimeTag.DecodeLiteral(null, 7, 1553391421)) == 0)
                OnImportFontsClick(null, null);
            else if (menuTag.CompareTo(global::PrinterUpgrade.UiHelpers.DecodeString(null, 4, 1108682450)) == 0)
                OnDeleteFontClick(null, null);
        }

        // ListBox Event Handler
        private void OnListBoxSelectionChanged(object b, EventArgs c)
        {
            // Selection changes in the first and second lists return at once. For the soft-font
            // list, a comparison is made but its result is not used, so no selection change causes
            // any action.
            if (((ListBox)b).Tag.ToString().CompareTo(FirstFontsList.Tag.ToString()) == 0)
                return;

            if (((string)((ListBox)b).Tag).CompareTo((string)SecondFontsList.Tag) == 0)
                return;

            ((string)((ListBox)b).Tag).CompareTo((string)SoftFontIdList.Tag);
        }
        #endregion
    }
}
