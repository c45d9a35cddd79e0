/*
 * Builds print pages for the selected printer font, writes an edited character back into the font
 * module, reads the font module from the printer behind a waiting window, and puts the main window
 * into font-editing mode. GetFontToPrintData lays out labelled character tiles on WPF canvases,
 * one row of up to sixteen characters per canvas, and turns each canvas into a bitmap that
 * PrintFontDelegateCallbackfn passes to PrintToPrinter. The methods share moduleFontData and the
 * indexes selectedFontIndex, lastFontIndex and lastCharIndex with the rest of MainWindow.
 * TryReadModuleFont initialises communication before reading fonts, and it reports failure through
 * its return value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO.Ports;

using TelveBex;
using TelveBex.Communication;
using TelveBex.Models;
using TelveBex.Models.ToolsItems;
using TelveBex.Windows;
using TelveBex.Tools;
using TelveBex.Views;
using PrinterUpgrade;

namespace TelveBex
{
	public partial class MainWindow
	{
        /// <summary>
        /// Returns one bitmap per row. Fonts that are not FONTTYPE_CHINA get a header row first,
        /// then every code from 0 to EndPos inclusive follows as a label tile and a glyph tile. For
        /// example, AsciiStart 0x20 and AsciiEnd 0x7F give 128 codes, which is eight full rows plus
        /// the header, so nine bitmaps. For any other font type StartPos and EndPos stay 0, so only
        /// code 0 is drawn.
        /// </summary>
        public Bitmap[] GetFontToPrintData(int iFontIndex)
        {
            int StartPos, EndPos;
            List<Bitmap> lBitmaps = new List<Bitmap>();
            FontData fontData = moduleFontData.moduleData.fontData[iFontIndex];

            StartPos = 0;
            EndPos = 0;

            if (fontData.FontType == FontData.FONTTYPE_NORMAL || fontData.FontType == FontData.FONTTYPE_ROT90CW)
            {
                StartPos = fontData.AsciiStart;
                EndPos = fontData.AsciiEnd;
            }
            else if (fontData.FontType == FontData.FONTTYPE_CHINA)
            {
                StartPos = fontData.CharStart;
                EndPos = fontData.CharEnd;
            }

            int offsX = 0, offsY = 0;
            double TextMaxWidth = 0;
            double TextMaxHeight = 0;
            Canvas desCanvas = null;
            int iCharsOnPage;

            // The width starts at 0 and grows as tiles are added. The height is always one tile,
            // so each canvas holds exactly one row.
            iCharsOnPage = 0;
            desCanvas = new Canvas();
            desCanvas.Background = new SolidColorBrush(SetDateTimeTag.CreateColorFromRgb(255, 255, 255, '\0', 0));
            desCanvas.Width = 0;
            desCanvas.Height = 0;

            // header line with the 16 column numbers
            if (fontData.FontType != FontData.FONTTYPE_CHINA)
            {
                // Sixteen header tiles, "Hex:00" to "Hex:0F". The first one is moved right by one
                // tile width, so header tile i sits at (i+1) tile widths.
                for (int ichar = 0; ichar <= 15; ichar++)
                {
                    String strit = String.Format("Hex:{0:X2}", ichar);

                    UserControlCharToPrintBox tmpTile = new UserControlCharToPrintBox(strit);
                    // The tile size plus a 2-pixel gap sets the step between tiles.
                    TextMaxWidth = tmpTile.Width + 2;
                    TextMaxHeight = tmpTile.Height + 2;

                    // leave space for the character labels
                    if (ichar == 0)
                        offsX += (int)TextMaxWidth;

                    Canvas.SetLeft(tmpTile, offsX);
                    Canvas.SetTop(tmpTile, offsY);

                    desCanvas.Children.Add(tmpTile);

                    // for the next character
                    offsX += (int)TextMaxWidth;

                    if (offsX > desCanvas.Width)
                        desCanvas.Width = offsX;

                    desCanvas.Height = TextMaxHeight;
                }

                // The header row becomes its own bitmap at 96 dpi, before any character row.
                lBitmaps.Add(GenericFunctions.CanvasToBitmap(desCanvas, 96));
            }

            // empty bitmap for the characters below the first character of the font
            Bitmap b = null;
            Graphics graph;

            // A white cell the size of one glyph. It is converted once into bmpsrc_all and reused
            // for every code below StartPos.
            b = new Bitmap(fontData.SizeX, fontData.SizeY);

            using (graph = Graphics.FromImage(b))
            {
                using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(SetDateTimeTag.CreateColorFromArgb(255, 255, 255, '\0', 0)))
                {
                    graph.FillRectangle(brush, 0, 0, fontData.SizeX, fontData.SizeY);
                }
            }

            BitmapSource bmpsrc_all = GenericFunctions.ToBitmapSource(b);
            desCanvas = null;
            BitmapSource bmpsrc = null;
            // Resets the position so the character rows start fresh. desCanvas is null until the
            // first iteration creates a canvas.
            offsX = offsY = 0;

            int ichar_num;

            for (ichar_num = 0; ichar_num <= EndPos; ichar_num++)
            {
                // A new white canvas is started whenever the previous row was flushed, or on the
                // very first character.
                if (iCharsOnPage == 0)
                {
                    desCanvas = new Canvas();
                    desCanvas.Background = new SolidColorBrush(SetDateTimeTag.CreateColorFromRgb(255, 255, 255, '\0', 0));
                    desCanvas.Width = 0;
                    desCanvas.Height = 0;
                }

                // X2 pads to at least two hex digits, so code 300 shows as "Hex:12C".
                String strit = String.Format("Hex:{0:X2}", ichar_num);

                UserControlCharToPrintBox tmpTile = new UserControlCharToPrintBox(strit);
                Canvas.SetLeft(tmpTile, offsX);
                Canvas.SetTop(tmpTile, offsY);
                TextMaxWidth = tmpTile.Width + 2;
                TextMaxHeight = tmpTile.Height + 2;

                // China fonts get no label tile, but offsX still moves past the label slot, so a
                // blank gap is left before each glyph.
                if (fontData.FontType != FontData.FONTTYPE_CHINA)
                {
                    desCanvas.Children.Add(tmpTile);
                }

                offsX += (int)TextMaxWidth;

                if (ichar_num < StartPos)
                {
                    bmpsrc = bmpsrc_all;
                }
                else
                {
                    // charData is indexed relative to the start of the range. With StartPos 0x20,
                    // code 0x41 reads charData[0x21].
                    bmpsrc = fontData.charData[ichar_num - StartPos].GetBitmapUnsafe();
                }

                UserControlCharToPrint tmpTiles = new UserControlCharToPrint(bmpsrc);

                Canvas.SetLeft(tmpTiles, offsX);
                Canvas.SetTop(tmpTiles, offsY);

                desCanvas.Children.Add(tmpTiles);
                // Forces a layout pass on the glyph tile before the canvas is rendered.
                tmpTiles.UpdateLayout();

                // for the next character
                offsX += (int)TextMaxWidth;

                if (offsX > desCanvas.Width)
                    desCanvas.Width = offsX;

                desCanvas.Height = TextMaxHeight;

                iCharsOnPage++;

                // After sixteen characters the row is rendered and everything is reset, so the
                // next iteration opens a new canvas.
                if (iCharsOnPage >= 16)
                {
                    lBitmaps.Add(GenericFunctions.CanvasToBitmap(desCanvas, 96));

                    offsX = 0;
                    offsY = 0;
                    desCanvas = null;
                    iCharsOnPage = 0;
                }
            } // for(ichar_num ...

            // Flushes a partly filled last row. When the code count is an exact multiple of
            // sixteen, desCanvas is already null and nothing is added.
            if (desCanvas != null)
                lBitmaps.Add(GenericFunctions.CanvasToBitmap(desCanvas, 96));

            b.Dispose();

            return lBitmaps.ToArray();
        }

        /// <summary>
        /// Only reacts to FontList's "upload" menu item; every other string does nothing. It prints the
        /// font at selectedFontIndex under that font's name.
        /// </summary>
        public void PrintFontDelegateCallbackfn(string strMenuItem)
        {
            String FontPreviewName = null;
            Bitmap[] bmppage = null;

            if (strMenuItem == "upload")
            {
                FontPreviewName = moduleFontData.moduleData.fontData[selectedFontIndex].Name;

                bmppage = GetFontToPrintData(selectedFontIndex);

                PrintToPrinter myPrintPrinter = new PrintToPrinter();

                // print them
                myPrintPrinter.PrintFontsToPrinter(true, null, FontPreviewName, bmppage);
            }
        }

        /// <summary>
        /// Does nothing while there is no font list window. Otherwise it lets editableGridSetup
        /// update the character at lastFontIndex/lastCharIndex. Size, DxMargin and Baseline come
        /// from that font.
        /// </summary>
        public void UpdateLastcharFont()
        {
            if (fontListWindow == null)
                return;

            CharData cd = moduleFontData.moduleData.fontData[lastFontIndex].charData[lastCharIndex];

            editableGridSetup.UpdateFont(ref cd, moduleFontData.moduleData.fontData[lastFontIndex].SizeX, moduleFontData.moduleData.fontData[lastFontIndex].SizeY, moduleFontData.moduleData.fontData[lastFontIndex].DxMargin, moduleFontData.moduleData.fontData[lastFontIndex].Baseline);

            // cd is passed by ref to UpdateFont, so it is stored back into the array in case the
            // call replaced it.
            moduleFontData.moduleData.fontData[lastFontIndex].charData[lastCharIndex] = cd;

            // Refreshes the font list from the selected font, not from the font at lastFontIndex.
            fontListWindow.SetFont(moduleFontData.moduleData.fontData[selectedFontIndex], false);
        }

        #region Logic Code
     
        /// <summary>
        /// Returns true only if both PrnCom_Init and PrnCom_ReadModuleFont finish without throwing.
        /// Every exception is logged and swallowed, so the caller has to check the result. recdata
        /// and commportsettings are passed on by ref.
        /// </summary>
        private bool TryReadModuleFont(CommLayer commLayer, ref byte[] recdata, ref CommPortSettings commportsettings, WaitingWindow fmWaitDesign)
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, "<*>" + LocalizationTools.GetString(LocalizationTools.Tag_ConnectingPrinter));

            bool bSuccess = false;

            {
                try
                {          
                    // The waiting window shows the initialise message before the connection is set
                    // up, then switches to the load-fonts message for the read.
                    WaitingWindow.SetWaitingWindowText(fmWaitDesign, "", string.Empty, LocalizationTools.GetString(LocalizationTools.Tag_CommonInitialize));
                    // Initialize communication and printerdata
                    printerComm.PrnCom_Init(commLayer, ref printerData, ref commportsettings);

                    WaitingWindow.SetWaitingWindowText(fmWaitDesign, "", LocalizationTools.GetString(LocalizationTools.Tag_CommonLoadFonts), string.Empty);
                    // Load fonts into FontData
                    printerComm.PrnCom_ReadModuleFont(commLayer, ref printerData, ref recdata, ref commportsettings);

                    bSuccess = true;
                }
                catch (PridaRixException ex) { StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex); }
                catch (PrinterSetException ex) { StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex); }
                catch (Exception ex) { StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex); }

                // The outcome is logged on success and on failure alike.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, String.Format("Done. Result = {0}", bSuccess));
            }

            return bSuccess; // everything ok. else at least one call would have thrown an exception
        }

        #endregion

        #region Helper

        /// <summary>
        /// Asks for a Yes answer only while the tab control is already visible; any other answer
        /// leaves the window unchanged. It then shows all tabs, selects tab index 2 and turns off
        /// printing, resetting, saving and calibration.
        /// </summary>
        private void OnEditFontsClicked(object sender, RoutedEventArgs e)
        {
            if (mainTabControl.Visibility == System.Windows.Visibility.Visible)
            {
                MessageBoxResult result = CustomMessageBox.ShowYesNo(LocalizationTools.GetString(LocalizationTools.Window_PrinterStatusWindow_Caption), LocalizationTools.GetString(LocalizationTools.Window_PrinterStatusWindow_ConfirmClosing), System.Windows.MessageBoxImage.Question);
                if (result != MessageBoxResult.Yes)
                    return;
            }

            UpdateTabVisibility(ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_EVERYTHING);
            TabItemFour.IsEnabled = true;

            TabItemFour.ToolTip = null;
            TabItemTwo.Visibility = System.Windows.Visibility.Visible;

            printerData.WindowTabsStatus.TabStatus_EditingFonts = 5;
            mainTabControl.SelectedIndex = 2;

            mainTabControl.Visibility = System.Windows.Visibility.Visible;
            LogoGrid.Visibility = System.Windows.Visibility.Visible;

            DetailsExpander.Visibility = System.Windows.Visibility.Collapsed;
            SaveColumnWidth(null, null);

            fontMenuItem2.IsEnabled = true;
            ActionButton.IsEnabled = false;

            printButton.IsEnabled = false;
            resetButton.IsEnabled = false;

            MainButtonSecond.IsEnabled = false;
            menuItemSave.Visibility = System.Windows.Visibility.Collapsed;
            calibrationMenuItem.Visibility = System.Windows.Visibility.Collapsed;

            menuItemPrint.Visibility = System.Windows.Visibility.Collapsed;
            // The tool button handlers are called directly, with the buttons as senders and null
            // event arguments, to put the drawing tools into their starting state.
            OnColorTypeButtonClick(exportToolsButton, null);
            OnDrawTypeButtonClick(importToolsButton, null);

            ApplyTabTemplates();
        }

        #endregion
    }
}
