/*
 * Drives the bitmap font editor in the main window: it picks drawing tools, fonts and characters,
 * and moves glyph bitmaps between the editable grid and the font data in moduleFontData. Selecting
 * a font sets selectedFontIndex. Selecting a character then loads that glyph into
 * editableGridSetup and records lastFontIndex and lastCharIndex, which the full-table update later
 * writes through. A loaded CFN font is copied into the selected font only when its sizes match.
 * The export writes the selected font's glyph buffers to a C source file.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.IO;
using System.Windows.Media;
using System.Xml.Serialization;
using System.Linq;

using TelveBex.Communication;
using TelveBex.Models;
using TelveBex.Views;
using TelveBex.Tools;
using TelveBex.Windows;
using Custom.Tools;

namespace TelveBex {
/// <summary>
/// Lógica de interacción para MainWindow.xaml
/// </summary>
public partial class MainWindow : Window {

    /// <summary>
    /// Finds the tool button whose numeric Tag equals the DrawTypes value and runs the same
    /// handler as a click, passing null event args. It stops at the first match. If no child of
    /// blackmarkGrid matches, nothing happens. A Tag that is not numeric makes Convert.ToInt32
    /// throw.
    /// </summary>
    public void SelecDrawTypeDelegateCallbackfn(UIEditableGrid.DrawTypes dtype)
    {
        int childCount;
        Visual uiElementItem;
        UIToolsButton button;
        int tmp;

        childCount = VisualTreeHelper.GetChildrenCount(blackmarkGrid);

        for(int i = 0; i < childCount; i++) {
            uiElementItem = (Visual)VisualTreeHelper.GetChild(blackmarkGrid, i);

            // Children that are not UIToolsButton are skipped here.
            button = uiElementItem as UIToolsButton;
            if(button == null)
                continue;

            tmp = Convert.ToInt32(button.Tag.ToString());
            if(tmp != (int)dtype)
                continue;

            OnDrawTypeButtonClick(button, null);
            return;
        }
    }

    public void SelectFontDelegateCallbackfn(int fontPos)
    {
            // selectedFontIndex must be set before SetFont, because character selection and export
            // index fontData with it.
            selectedFontIndex = fontPos;
            fontListWindow.SetFont(this.moduleFontData.moduleData.fontData[this.selectedFontIndex], true);
    }
    public void SelectCharDelegateCallbackfn(int charPos)
    {
        // Pending edits in the grid go to UpdateLastcharFont before LoadFont below replaces the
        // grid contents.
        if(editableGridSetup.AlreadyModified == true) {
            try {
                UpdateLastcharFont();
            } catch(Exception) {
            } finally {
            }
        }

        editableGridSetup.LoadFont(
            moduleFontData.moduleData.fontData[selectedFontIndex].charData[charPos],
            moduleFontData.moduleData.fontData[selectedFontIndex].SizeX,
            moduleFontData.moduleData.fontData[selectedFontIndex].SizeY,
            moduleFontData.moduleData.fontData[selectedFontIndex].DxMargin,
            moduleFontData.moduleData.fontData[selectedFontIndex].Baseline
        );
        // These record where the grid's glyph came from, so later write-backs target the same font
        // and character.
        lastFontIndex = selectedFontIndex;
        lastCharIndex = charPos;
    }

    public void UpdateCompleteTableBitmapDelegateCallbackfn(int iAsciiStart, List<List<bool[]>> charData, int sizeX, int sizeY, int dxMargin)
    {
        // Each incoming glyph is matched by ASCII code rather than by position. For example, with
        // iAsciiStart 65 and a font whose AsciiStart is 32, charData[0] lands in font
        // charData[33].
        for(int i = 0; i < charData.Count; i++) {
            int asciiCode = iAsciiStart + i;
            for(int j = 0; j < this.moduleFontData.moduleData.fontData[this.lastFontIndex].charData.Count; j++) {
                int fontAscii = this.moduleFontData.moduleData.fontData[this.lastFontIndex].AsciiStart + j;
                // Codes rise with j, so once fontAscii passes asciiCode there can be no match and
                // the search stops. Incoming codes below the font's range are skipped.
                if(fontAscii > asciiCode)
                    break;
                if(fontAscii == asciiCode) {
                    this.moduleFontData.moduleData.fontData[this.lastFontIndex].charData[j].SetFontMaskList(charData[i]);
                    break;
                }
            }
		}
        // Reloads the grid so it shows the glyph at lastCharIndex after the table update.
        editableGridSetup.LoadFont(
            moduleFontData.moduleData.fontData[lastFontIndex].charData[lastCharIndex],
            moduleFontData.moduleData.fontData[lastFontIndex].SizeX,
            moduleFontData.moduleData.fontData[lastFontIndex].SizeY,
            moduleFontData.moduleData.fontData[lastFontIndex].DxMargin,
            moduleFontData.moduleData.fontData[lastFontIndex].Baseline
        );
    }

    private void ApplyLoadedFont(FontData fontData)
    {
        FontData currFont;
        int maxChar;
        
        //Are Sizes compatible?
        currFont = moduleFontData.moduleData.fontData[selectedFontIndex];
        // Only the glyph dimensions are compared, and any mismatch aborts the load with an error
        // message.
        if(fontData.SizeX != currFont.SizeX || fontData.SizeY != currFont.SizeY) {
            CustomMessageBox.ShowOK(Properties.Resources.MainWindow_LangStr002 + fontData.SizeX + " X " + fontData.SizeY + Properties.Resources.MainWindow_LangStr004 + currFont.SizeX + " X " + currFont.SizeY + ".", Properties.Resources.MainWindow_LangStr012, MessageBoxImage.Error);
            return;
        }
        //En cas positiu hem de permetre la recàrrega del CFN en el font seleccionat
        maxChar = currFont.charData.Count;
        if(fontData.charData.Count < maxChar)
            maxChar = fontData.charData.Count;

        int selectedChar = 0;
        for(; selectedChar < maxChar; selectedChar++)
            currFont.charData[selectedChar] = fontData.charData[selectedChar];

        // The false argument differs from the true that SelectFontDelegateCallbackfn passes.
        fontListWindow.SetFont(currFont, false);
    }


    private void OpenCfnFile()
    {
        OpenFileDialog dialog = new OpenFileDialog();

        dialog.DefaultExt = GenericConst.FILE_EXTENSION_CFN;
        dialog.Filter = GenericConst.FILE_DESCRIPTION_CFN;
        dialog.RestoreDirectory = true;

        bool? result = dialog.ShowDialog();
        if(result == true) {
            string filePath = dialog.FileName;
            // The loaded font goes straight to ApplyLoadedFont, which does the size check.
            FontData loadedFont = moduleFontData.LoadCFNFromFile(filePath);
            ApplyLoadedFont(loadedFont);
        }
    }

    private void SaveFontAsFile()
    {
        // Defaults give MSB-first, column-by-column output. Column-by-column is only asked about
        // when LSB-first is chosen.
        bool matrixLSBFirst = false;
        bool matrixColByCol = true;

        string dimensions = $"{fontListWindow.font.SizeX} x {fontListWindow.font.SizeY}";
        InputDialog dialog = new InputDialog(
            Properties.Resources.UIWinModelObj_txt_InfoWinText_inputDlgOut_Cfn_TXT,
            Properties.Resources.UIWinSizeFont_LangStr01, 
            dimensions);
        dialog.ShowDialog();

        var Answer = dialog.Answer;        

        if(Answer.Length == 0)
            return;
        // Export continues only when the typed answer equals the text from LocalizedSetupText.
        if(Answer != PrinterUpgrade.UiHelpers.LocalizedSetupText())
            return;

        if(CustomMessageBox.ShowYesNo("Export the matrix LSB first?", GenericConst.APPNAME, MessageBoxImage.Question) == MessageBoxResult.Yes) {
            matrixLSBFirst = true;
            if(CustomMessageBox.ShowYesNo("Export the matrix column by column?", GenericConst.APPNAME, MessageBoxImage.Question) == MessageBoxResult.Yes)
                matrixColByCol = true;
            else
                matrixColByCol = false;
        }

        FontData currentFont = moduleFontData.moduleData.fontData[selectedFontIndex];

        SaveFileDialog txtSaveFileDialog = new SaveFileDialog();
        txtSaveFileDialog.FileName = currentFont.Name + ".c";
        txtSaveFileDialog.DefaultExt = GenericConst.FILE_EXTENSION_C;
        txtSaveFileDialog.Filter = GenericConst.FILE_DESCRIPTION_C;
        txtSaveFileDialog.RestoreDirectory = true;

        if(txtSaveFileDialog.ShowDialog() != true)
            return;

        string filePath = txtSaveFileDialog.FileName;

        int iAsciiStart = 0;
        int iAsciiEnd = 0;

        // Normal and rotated fonts use the ASCII range, and FONTTYPE_CHINA uses the Char range.
        // Any other type leaves both bounds at 0, so only charData[0] is written.
        if(currentFont.FontType == FontData.FONTTYPE_NORMAL || currentFont.FontType == FontData.FONTTYPE_ROT90CW) {
            iAsciiStart = currentFont.AsciiStart;
            iAsciiEnd = currentFont.AsciiEnd;
        } else if(currentFont.FontType == FontData.FONTTYPE_CHINA) {
            iAsciiStart = currentFont.CharStart;
            iAsciiEnd = currentFont.CharEnd;
        }

        using(StreamWriter sw = new StreamWriter(filePath)) {

        string headLine = string.Format(" * {2} {0}x{1}", currentFont.SizeX, currentFont.SizeY, currentFont.Name);

        sw.WriteLine("/*");
        sw.WriteLine(headLine);
        sw.WriteLine(" */");
        sw.WriteLine("");
        sw.WriteLine("/* Font data */");
        sw.WriteLine("");

        // Both bounds are inclusive. For example, codes 32 to 126 write 95 blocks from charData[0]
        // to charData[94].
        for(int charCode = iAsciiStart; charCode <= iAsciiEnd; charCode++) {
            sw.WriteLine(string.Format("\t/* {0} */", charCode));
            byte[] charArr = currentFont.charData[charCode - iAsciiStart].FontBuffer;
            // BuildDataString formats each glyph's FontBuffer using the bit-order and
            // scan-direction choices made above.
            string charArrTxt = BuildDataString(charArr, matrixLSBFirst, matrixColByCol);
            sw.WriteLine(charArrTxt);
            sw.WriteLine("");
        }
        sw.Close();
        }

        CustomMessageBox.ShowOK(Properties.Resources.MainWindow_LangStr025, "Cfm File Loaded", MessageBoxImage.Asterisk);
    }
    }
}
