/*
 * Shows the glyphs of one downloaded bitmap font as a 16-column grid on a canvas, lets the user
 * pick a font and a character, and pastes a whole font table from the clipboard. The owner fills
 * the font names with SetFontList and hands over glyph data with SetFont; PageCanvasDataInit turns
 * that data into the CharsItemsColl cells, and RefreshCanvas draws those cells with a highlight
 * over the chosen one. Mouse clicks, arrow keys, page keys and the wheel all end in SelectFont and
 * RefreshCanvas. Results go back to the owner only through the four delegate fields, so these must
 * be set before the window is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using TelveBex.Models;
using TelveBex.Tools;
using TelveBex.Views;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows.Interop;

namespace TelveBex.Windows
{
    /// <summary>
    /// Interaction logic for FontList.xaml
    /// </summary>
    public partial class FontList : Window
    {
        /// <summary>
        /// Creates CharsItemsColl up front because PageCanvasDataInit clears it and the selection
        /// and drawing code read it before any font is loaded.
        /// </summary>
        public FontList()
        {
            InitializeComponent();

            //設定視窗小圖示
            Icon = IconManager.GetIcon();
            CharsItemsColl = new List<FontItem>();
        }

        #region Declare member
        public delegate void SelectFontDelegate(int fontPos);
        public delegate void SelectCharDelegate(int charPos);
        public delegate void PrintFontDelegate(string strMenuItem);
        /// <summary>
        /// Carries the pasted table's AsciiStart, FontBufferData, SizeX, SizeY and DxMargin to the
        /// owner, exactly as read from the clipboard object.
        /// </summary>
        public delegate void UpdateCompleteTableBitmapDelegate(int iAsciiStart, List<List<bool[]>> charData, int sizeX, int sizeY, int dxMargin);

        /// <summary>
        /// 確定已選取字型顯示的Callback.
        /// </summary>
        public SelectFontDelegate SelectFontDelegateCallback;

        /// <summary>
        /// 某Char已選取的Callback.
        /// </summary>
        public SelectCharDelegate SelectCharDelegateCallback;

        /// <summary>
        /// 要傳送某字型進行列印的Callback.
        /// </summary>
        public PrintFontDelegate PrintFontDelegateCallback;

        /// <summary>
        /// 字型表格位置改變時，主視窗修改用的Callback.
        /// </summary>
        public UpdateCompleteTableBitmapDelegate UpdateCompleteTableBitmapDelegateCallback;

        /// <summary>
        /// 已選取的下載字型.
        /// </summary>
        private FontData _fntData;
        /// <summary>
        /// Read-only view of the font last given to SetFont; it is null until then, and every
        /// drawing step returns early while it is null.
        /// </summary>
        public FontData font { get { return _fntData; } }

        /// <summary>
        /// 已選取字元時會被框起來的實體.
        /// </summary>
        private Rectangle chSelRect;

        /// <summary>
        /// 字型的資訊.
        /// </summary>
        private string[] strFontInfoList;

        /// <summary>
        /// 整個下載字型編輯Canvas的寬度.
        /// </summary>
        private int newFontPageCanvasWidth;

        /// <summary>
        /// 整個下載字型編輯Canvas的高度.
        /// </summary>
        private int newFontPageCanvasHeight;

        /// <summary>
        /// 表格中最大的格子X索引.
        /// </summary>
        private int newFontTableRowIndex;

        /// <summary>
        /// 表格中最大的格子Y索引.
        /// </summary>
        private int newFontTableColIndex;

        /// <summary>
        /// 已選取字型在CharsItemsColl的索引.
        /// </summary>
        private int selCharItemIndex = -1;

        /// <summary>
        /// 表格中所有字元的項目.
        /// </summary>
        public List<FontItem> CharsItemsColl { get; set; }

        /// <summary>
        /// 已選取的格子位置.
        /// </summary>
        public Point CurrentSelGridPosition { get; set; }
        #endregion

        #region Declare methods
        /// <summary>
        /// Win32 index for the window style in GetWindowLong and SetWindowLong.
        /// </summary>
        private const int GWL_STYLE = -16;
        /// <summary>
        /// Win32 style bit for the title-bar system menu, which also carries the close button.
        /// </summary>
        private const int WS_SYSMENU = 0x80000;

        /// <summary>
        /// 取得與設定視窗樣式.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        #endregion

        #region Events or Actions
        /// <summary>
        /// Form loaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //隱藏視窗的系統選單按鈕
            IntPtr handle = new WindowInteropHelper(this).Handle;
            // Reads the current style, clears only the system-menu bit and writes it back, so the
            // other style bits stay as they were.
            SetWindowLong(handle, GWL_STYLE, GetWindowLong(handle, GWL_STYLE) & ~WS_SYSMENU);

            // Hooked only once the window has loaded, so close requests made before that point are
            // not cancelled by Window_Closing.
            Closing += Window_Closing;
            try
            {
                // Walks into the combo box template to the grid named CmbFontGrid, takes its
                // second child as the drop-down toggle button, and paints that button's Arrow path
                // white; any missing part throws and is caught, which leaves the arrow unchanged.
                ControlTemplate ctlTemp = fontComboBox.Template;
                Grid ctlGrid = ctlTemp.FindName("CmbFontGrid", fontComboBox) as Grid;
                var children = ctlGrid.Children;
                var ctlToggleBtn = children[1] as ToggleButton;
                ControlTemplate ctlPressedTemp = ctlToggleBtn.Template;
                System.Windows.Shapes.Path pathArrow = ctlPressedTemp.FindName("Arrow", ctlToggleBtn) as System.Windows.Shapes.Path;
                pathArrow.Fill = new SolidColorBrush(Colors.White);
            }
            catch (Exception err)
            {

            }

            GenericFunctions.SetRenderMode(this);

            // Draws the grid if a font was set before loading; otherwise RefreshCanvas returns at
            // once.
            RefreshCanvas();
        }

        /// <summary>
        /// Form closing.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancels every close request, so the user cannot close this window once it has
            // loaded.
            e.Cancel = true;
        }
        #endregion

        #region Methods
        /// <summary>
        /// 設定字選主視窗字型選擇表列.
        /// </summary>
        /// <param name="strFontsNameList"></param>
        public void SetFontList(string[] strFontsNameList, string[] _strFontInfoList)
        {
            // The info list is read by the same index as the name list, so strFontInfoList[k] must
            // describe strFontsNameList[k].
            strFontInfoList = _strFontInfoList;
            // Clearing first makes the combo box hold exactly the given names; the index is then
            // set to 0 so the first name becomes selected.
            fontComboBox.Items.Clear();
            //加入字型表中的點陣字型選項
            for (int i = 0; i < strFontsNameList.Length; i++)
            {
                fontComboBox.Items.Add(strFontsNameList[i]);
            }
            //選擇第一個
            fontComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// 設定字選主視窗字型選擇表顯示內容.
        /// </summary>
        /// <param name="_fntData"></param>
        /// <param name="bForceFirst">需呈現第一個字元時</param>
        public void SetFont(FontData _fntData, bool bForceFirst)
        {
            //預設值
            this._fntData = _fntData;
            //需自動選取第一個字元時
            if (bForceFirst)
            {
                // A forced refresh rebuilds the grid and drops the old selection, so
                // selCharItemIndex ends on the first real character cell, or stays -1 when there
                // is none.
                PageCanvasDataInit(true);
                if (selCharItemIndex != -1)
                {
                    // Frames that first character and reports it to the owner through
                    // SelectCharDelegateCallback.
                    SelectFont(selCharItemIndex);
                }
            }
            else
            {
                // Rebuilds the cells but keeps selCharItemIndex, chSelRect and the canvas size, so
                // the old highlight stays where it was and the canvas never shrinks.
                PageCanvasDataInit(false);
            }
            RefreshCanvas();
        }

        /// <summary>
        /// 初始化並建立要顯示的下載字型表.
        /// </summary>
        /// <param name="dsFont">是否重設已選取的字元</param>
        private void PageCanvasDataInit(bool dsFont)
        {
            // Rebuilds CharsItemsColl with one cell for each code from 0 to the font's last code,
            // 16 cells per row. Codes below the first one get a blank cell. num is the column and
            // num2 is the row of the cell being built.
            int num = 0;
            int num2 = 0;
            string tipText = null;

            // Only a reset clears the selection and canvas size; otherwise the size checks below
            // can only grow them.
            if (dsFont)
            {
                selCharItemIndex = -1;
                chSelRect = null;
                newFontPageCanvasWidth = 0;
                newFontPageCanvasHeight = 0;
            }
            // The largest grid indexes are always recomputed, because the arrow keys use them as
            // the bounds of the grid.
            newFontTableRowIndex = 0;
            newFontTableColIndex = 0;

            CharsItemsColl.Clear();
            if (_fntData == null)
            {
                return;
            }

            // Builds one blank SizeX by SizeY tile filled with WhiteSmoke, which every cell below
            // the first code shares as its image; the GDI bitmap is disposed once it has been
            // turned into a BitmapSource.
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(_fntData.SizeX, _fntData.SizeY);
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
            {
                using (System.Drawing.SolidBrush solidBrush = new System.Drawing.SolidBrush(System.Drawing.Color.WhiteSmoke))
                {
                    graphics.FillRectangle(solidBrush, 0, 0, _fntData.SizeX, _fntData.SizeY);
                }
            }
            BitmapSource emptyData = GenericFunctions.ToBitmapSource(bitmap);
            bitmap.Dispose();

            int _startASCII = 0;
            int _endASCII = 0;
            // Normal and 90-degree-rotated fonts use the AsciiStart to AsciiEnd range and
            // FONTTYPE_CHINA uses CharStart to CharEnd; any other type leaves both at 0, so the
            // loop builds one cell backed by charData[0].
            if (this._fntData.FontType == FontData.FONTTYPE_NORMAL || this._fntData.FontType == FontData.FONTTYPE_ROT90CW)
            {
                _startASCII = this._fntData.AsciiStart;
                _endASCII = this._fntData.AsciiEnd;
            }
            else if (this._fntData.FontType == FontData.FONTTYPE_CHINA)
            {
                _startASCII = this._fntData.CharStart;
                _endASCII = this._fntData.CharEnd;
            }

            //ASCII值從欄、列，往右、下排出來
            for (int i = 0; i <= _endASCII; i++)
            {
                // Example: AsciiStart 32 and AsciiEnd 126 give 127 cells in 8 rows, with cells 0
                // to 31 blank and the last row holding 15 cells in columns 0 to 14.
                FontItem fontItem = new FontItem()
                {
                    Image = new Image()
                };
                // A blank cell has a null Tag and ichar -1; SelectFont relies on the null Tag to
                // refuse selecting it.
                if (i < _startASCII)
                {
                    fontItem.Image.Source = emptyData;
                    fontItem.ToolTipsObj = null;
                    fontItem.Tag = null;
                    fontItem.ichar = -1;
                }
                else
                {
                    // The first real cell becomes the default selection, so with a start code of
                    // 32 it is index 32.
                    if (selCharItemIndex == -1)
                    {
                        selCharItemIndex = i;
                    }
                    // charData is indexed from the first code, so code 65 with start 32 reads
                    // charData[33]; nearest-neighbour scaling and aliased edges keep the pixels
                    // sharp when the image is scaled.
                    BitmapSource tempData = this._fntData.charData[i - _startASCII].GetBitmapUnsafe();
                    fontItem.Image.Source = tempData;
                    fontItem.Image.SetValue(RenderOptions.BitmapScalingModeProperty, BitmapScalingMode.NearestNeighbor);
                    fontItem.Image.SetValue(RenderOptions.EdgeModeProperty, EdgeMode.Aliased);
                    if (_fntData.FontType == FontData.FONTTYPE_CHINA)
                    {
                        fontItem.ToolTipsObj = null;
                    }
                    else
                    {
                        // The tooltip shows the full code as four uppercase hex digits, so 65
                        // shows "0041"; FONTTYPE_CHINA cells get no tooltip.
                        tipText = string.Format("{0:X4}", i, i);
                        fontItem.ToolTipsObj = new UICharTooltip(tempData, tipText);
                    }
                    // Tag and ichar hold the glyph's offset from the first code rather than the
                    // code itself, and this offset is what SelectCharDelegateCallback receives.
                    fontItem.Tag = (i - _startASCII).ToString();
                    fontItem.ichar = i - _startASCII;
                }
                fontItem.Image.ToolTip = fontItem.ToolTipsObj;
                fontItem.Size = new Size(_fntData.SizeX, _fntData.SizeY);
                // The pixel position is the column and row times the cell size; code 65 sits at
                // column 1, row 4, so with 12-pixel-wide cells its left edge is 12.
                fontItem.Position = new Point(num * this._fntData.SizeX, num2 * _fntData.SizeY);
                fontItem.GridPosition = new Point(num, num2);
                Canvas.SetLeft(fontItem.Image, fontItem.Position.X);
                Canvas.SetTop(fontItem.Image, fontItem.Position.Y);

                // Keeps the canvas just large enough for the rightmost and lowest cells; 127 cells
                // of 12 by 16 pixels give a 192 by 128 canvas.
                if (newFontPageCanvasWidth < (num + 1) * _fntData.SizeX)
                {
                    newFontPageCanvasWidth = (num + 1) * _fntData.SizeX;
                }
                if (newFontPageCanvasHeight < (num2 + 1) * _fntData.SizeY)
                {
                    newFontPageCanvasHeight = (num2 + 1) * _fntData.SizeY;
                }
                // newFontTableRowIndex tracks the largest column and newFontTableColIndex the
                // largest row, which the Right and Down keys use as their limits.
                if (newFontTableRowIndex < num)
                {
                    newFontTableRowIndex = num;
                }
                if (newFontTableColIndex < num2)
                {
                    newFontTableColIndex = num2;
                }
                CharsItemsColl.Add(fontItem);
                num++;
                // Wraps to a new row after 16 cells, so cell i lands at column i % 16 and row i /
                // 16.
                if (num >= 16)
                {
                    num = 0;
                    num2++;
                }
            }
        }

        /// <summary>
        /// If has been selected then select it.
        /// </summary>
        /// <param name="selIndex"></param>
        private void SelectFont(int selIndex)
        {
            // Index -1 (nothing hit) and blank cells are ignored, so the current selection and
            // chSelRect stay as they were.
            if (selIndex == -1 || CharsItemsColl[selIndex].Tag == null)
            {
                return;
            }
            // Only builds the highlight rectangle over the cell; RefreshCanvas sets its fill and
            // stroke and places it on the canvas.
            chSelRect = new Rectangle()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(CharsItemsColl[selIndex].Position.X, CharsItemsColl[selIndex].Position.Y, 0d, 0d),
                Width = CharsItemsColl[selIndex].Size.Width,
                Height = CharsItemsColl[selIndex].Size.Height,
                ToolTip = CharsItemsColl[selIndex].ToolTipsObj
            };
            // Stores the grid position for the arrow keys and sends the glyph offset, not the cell
            // index, to the owner.
            int selChar = CharsItemsColl[selIndex].ichar;
            CurrentSelGridPosition = new Point(CharsItemsColl[selIndex].GridPosition.X, CharsItemsColl[selIndex].GridPosition.Y);
            SelectCharDelegateCallback(selChar);
        }

        /// <summary>
        /// 重新繪製字型表格與已選取字元的外框.
        /// </summary>
        private void RefreshCanvas()
        {
            // Nothing is drawn without a font, so the canvas keeps whatever was on it before.
            if (_fntData == null)
            {
                return;
            }
            // Clearing comes first because the same cell Image objects are added again on every
            // refresh, and a WPF element cannot be placed in a panel twice.
            gridCanvas.Children.Clear();
            PaintCanvas(0, CharsItemsColl.Count);
            // The highlight is added last so that it draws above the glyphs and grid lines, at
            // half opacity so the glyph stays visible.
            if (chSelRect != null)
            {
                Brush strokeBrush = Brushes.Black;
                Brush fillBrush = Brushes.LightBlue;
                chSelRect.Opacity = 0.5;
                chSelRect.Fill = fillBrush;
                chSelRect.StrokeDashCap = PenLineCap.Round;
                chSelRect.Stroke = strokeBrush;
                chSelRect.StrokeThickness = 2d;
                gridCanvas.Children.Add(chSelRect);
            }
            // Sizes the canvas from the extents found by PageCanvasDataInit rather than from its
            // children.
            gridCanvas.Width = newFontPageCanvasWidth;
            gridCanvas.Height = newFontPageCanvasHeight;
        }

        /// <summary>
        /// 繪製畫面表格中的字型，以灰色為格線.
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        private void PaintCanvas(int startIndex, int endIndex)
        {
            // Draws the cells from startIndex up to but not including endIndex, each as its image
            // followed by a faint gray outline of the same size.
            for (int num = startIndex; num < endIndex; num++)
            {
                gridCanvas.Children.Add(CharsItemsColl[num].Image);
                // The outline is placed by its Margin from the canvas origin, which puts it over
                // the image placed with Canvas.Left and Canvas.Top.
                Rectangle gridRect = new Rectangle()
                {
                    Margin = new Thickness(CharsItemsColl[num].Position.X, CharsItemsColl[num].Position.Y, 0d, 0d),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    Height = CharsItemsColl[num].Size.Height,
                    Width = CharsItemsColl[num].Size.Width,
                    StrokeThickness = 1,
                    Opacity = .3d,
                    Stroke = Brushes.Gray
                };
                lock (gridCanvas)
                {
                    gridCanvas.Children.Add(gridRect);
                }
            }
        }
        #endregion

        #region Select Font Event
        /// <summary>
        /// Font has been selcted changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbFonts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (strFontInfoList != null)
            {
                // Shows the matching info string without its last two characters, so a
                // 10-character entry shows its first 8.
                fontNameLabel.Content = strFontInfoList[fontComboBox.SelectedIndex].Remove(strFontInfoList[fontComboBox.SelectedIndex].Length - 2);
            }
            // Sends the selected index to the owner; sender and e are never read, so the key
            // handler can call this with nulls.
            SelectFontDelegateCallback(fontComboBox.SelectedIndex);
        }

        /// <summary>
        /// Finds the cell under the mouse and selects it; a click on no cell or on a blank cell
        /// leaves the selection unchanged, though the canvas is still redrawn.
        /// </summary>
        private void pageCanvasEvent(object sender, MouseButtonEventArgs e)
        {
            Point position = e.GetPosition(gridCanvas);
            int sel = -1;
            // The position is truncated to whole pixels; with 12-pixel cells, x values from 12.0
            // to 23.9 all map to column 1.
            int posX = (int)position.X;
            int posY = (int)position.Y;
            for (int i = 0; i < CharsItemsColl.Count; i++)
            {
                // Each range includes its left and top edge and excludes its right and bottom
                // edge, so a pixel on a shared border belongs to the right or lower cell.
                if (posX >= CharsItemsColl[i].Position.X && posX < CharsItemsColl[i].Position.X + CharsItemsColl[i].Size.Width
                    && posY >= CharsItemsColl[i].Position.Y && posY < CharsItemsColl[i].Position.Y + CharsItemsColl[i].Size.Height)
                {
                    sel = i;
                    break;
                }
            }
            SelectFont(sel);
            RefreshCanvas();
        }

        /// <summary>
        /// Handles the KeyDown event of the Current control.
        /// 當字型選取時按下鍵盤決定要選取哪一個下載字型.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void Current_KeyDown(object sender, KeyEventArgs e)
        {
            // Each arrow key looks for the cell at the neighbouring grid position; if that cell is
            // missing, as past the end of a short last row, nothing happens, and if it is blank
            // SelectFont ignores it.
            if (e.Key == Key.Down)
            {
                // Down is allowed only while a row below exists, with newFontTableColIndex as the
                // largest row index.
                if (CurrentSelGridPosition.Y + 1.0 <= newFontTableColIndex)
                {
                    var selIndexX = (int)CurrentSelGridPosition.X;
                    var selIndexY = (int)CurrentSelGridPosition.Y + 1;
                    for (int i = 0; i < CharsItemsColl.Count; i++)
                    {
                        if (CharsItemsColl[i].GridPosition.X == selIndexX && CharsItemsColl[i].GridPosition.Y == selIndexY)
                        {
                            SelectFont(i);
                            RefreshCanvas();
                            return;
                        }
                    }
                }
            }
            else if (e.Key == Key.Up)
            {
                // Up stops at row 0; moving into the blank rows above the first code leaves the
                // selection where it is.
                if (CurrentSelGridPosition.Y > 0.0)
                {
                    var selIndexX = (int)CurrentSelGridPosition.X;
                    var selIndexY = (int)(CurrentSelGridPosition.Y - 1.0);
                    for (int i = 0; i < CharsItemsColl.Count; i++)
                    {
                        if (CharsItemsColl[i].GridPosition.X == selIndexX && CharsItemsColl[i].GridPosition.Y == selIndexY)
                        {
                            SelectFont(i);
                            RefreshCanvas();
                            return;
                        }
                    }
                }
            }
            else if (e.Key == Key.Left)
            {
                // Left stops at column 0 and does not wrap to the row above.
                if (CurrentSelGridPosition.X > 0.0)
                {
                    var selIndexX = (int)(CurrentSelGridPosition.X - 1.0);
                    var selIndexY = (int)CurrentSelGridPosition.Y;
                    for (int i = 0; i < CharsItemsColl.Count; i++)
                    {
                        if (CharsItemsColl[i].GridPosition.X == selIndexX && CharsItemsColl[i].GridPosition.Y == selIndexY)
                        {
                            SelectFont(i);
                            RefreshCanvas();
                            return;
                        }
                    }
                }
            }
            else if (e.Key == Key.Right)
            {
                // Right is bounded by newFontTableRowIndex, the largest column, which is 15 once a
                // row is full, and does not wrap to the next row.
                if (CurrentSelGridPosition.X + 1.0 <= newFontTableRowIndex)
                {
                    var selIndexX = (int)CurrentSelGridPosition.X + 1;
                    var selIndexY = (int)CurrentSelGridPosition.Y;
                    for (int i = 0; i < CharsItemsColl.Count; i++)
                    {
                        if (CharsItemsColl[i].GridPosition.X == selIndexX && CharsItemsColl[i].GridPosition.Y == selIndexY)
                        {
                            SelectFont(i);
                            RefreshCanvas();
                            return;
                        }
                    }
                }
            }
            else if (e.Key == Key.PageDown)
            {
                // Page keys step through the font list, staying within its bounds, and report the
                // new index to the owner directly.
                if (fontComboBox.SelectedIndex + 1 < fontComboBox.Items.Count)
                {
                    fontComboBox.SelectedIndex += 1;
                    cmbFonts_SelectionChanged(null, null);
                }
            }
            else if (e.Key == Key.PageUp)
            {
                if (fontComboBox.SelectedIndex > 0)
                {
                    fontComboBox.SelectedIndex -= 1;
                    cmbFonts_SelectionChanged(null, null);
                }
            }
        }

        /// <summary>
        /// Handles the MouseWheel event of the Current control.
        /// 當字型選取時按下滑鼠滾輪決定要選取哪一個下載字型.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseWheelEventArgs"/> instance containing the event data.</param>
        private void Current_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Ignores calls without arguments or sender before creating any synthetic key event.
            if (e == null) return;
            if (sender == null) return;
            try
            {
                // Turns the wheel into page keys: a negative Delta, as when rolling toward the
                // user, moves to the next font and a positive one to the previous.
                if (e.Delta < 0)
                {
                    Current_KeyDown(null, new KeyEventArgs(System.Windows.Input.Keyboard.PrimaryDevice, System.Windows.Input.Keyboard.PrimaryDevice.ActiveSource, 0, Key.PageDown));
                }
                else if (e.Delta > 0)
                {
                    Current_KeyDown(null, new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.PageUp));
                }
            }
            catch (Exception err)
            {
            }
        }
        #endregion

        #region Output
        /// <summary>
        /// Runs the menu action named by the clicked item's Tag: "upload" goes straight to the
        /// owner, and "copy" pastes a full font table from the clipboard.
        /// </summary>
        private void PrintFontToolStripMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem sen = (MenuItem)e.Source;

            if ((string)sen.Tag == "upload")
            {
                PrintFontDelegateCallback((string)sen.Tag);
                return;
            }
            else if ((string)sen.Tag == "copy")
            {
                try
                {
                    // The clipboard entry is a byte array in the
                    // ClipboardFontTableCompleteData.Sign format that was protected with
                    // ProtectedMemory, so Unprotect can only restore it within the same process,
                    // and it changes the array in place.
                    if (Clipboard.ContainsData(ClipboardFontTableCompleteData.Sign))
                    {
                        byte[] clipboardBytes = Clipboard.GetData(ClipboardFontTableCompleteData.Sign) as byte[];
                        ProtectedMemory.Unprotect(clipboardBytes, MemoryProtectionScope.SameProcess);
                        List<byte> returnClipboardBytes = new List<byte>();
                        returnClipboardBytes.AddRange(clipboardBytes);

                        // There must be at least 4 bytes to store the header.
                        int streamLength = returnClipboardBytes[0];
                        // The first four bytes hold the payload length, low byte first; bytes 0x10
                        // 0x02 0x00 0x00 give 0x0210, which is 528.
                        returnClipboardBytes.RemoveAt(0);
                        streamLength |= returnClipboardBytes[0] << 8;
                        returnClipboardBytes.RemoveAt(0);
                        streamLength |= returnClipboardBytes[0] << 16;
                        returnClipboardBytes.RemoveAt(0);
                        streamLength |= returnClipboardBytes[0] << 24;
                        returnClipboardBytes.RemoveAt(0);
                        // A payload one byte longer than the header says is trimmed by its last
                        // byte; any other mismatch ends the paste without a message.
                        if (streamLength != returnClipboardBytes.Count)
                        {
                            returnClipboardBytes.RemoveAt(returnClipboardBytes.Count - 1);
                            if (streamLength != returnClipboardBytes.Count)
                            {
                                return;
                            }
                        }
                        // Deserializes the remaining bytes; the pasted table is accepted only if
                        // its cell width and height match the current font exactly.
                        ClipboardFontTableCompleteData CFTCDData = GenericFunctions.DeserializeFromBinary<ClipboardFontTableCompleteData>(returnClipboardBytes.ToArray());
                        if (CFTCDData.SizeX != _fntData.SizeX || CFTCDData.SizeY != _fntData.SizeY)
                        {
                            CustomMessageBox.ShowOK("Clipboard data is not " + ClipboardFontTableCompleteData.Sign, "Paste me error", MessageBoxImage.Hand);
                            return;
                        }
                        // Hands the pasted table to the owner, then rebuilds the grid from
                        // _fntData with a reset, so the selection goes back to the first
                        // character.
                        UpdateCompleteTableBitmapDelegateCallback(CFTCDData.AsciiStart, CFTCDData.FontBufferData, CFTCDData.SizeX, CFTCDData.SizeY, CFTCDData.DxMargin);

                        PageCanvasDataInit(true);
                        if (selCharItemIndex != -1)
                        {
                            SelectFont(selCharItemIndex);
                        }
                        RefreshCanvas();
                    }
                }
                catch (Exception err)
                {
                    // Any failure while reading, unprotecting or applying the clipboard data is
                    // shown to the user as a message box.
                    CustomMessageBox.ShowOK(err.Message, "Paste me error", MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// Enables printMenuItem only while the clipboard holds data in the
        /// ClipboardFontTableCompleteData.Sign format, and checks this each time the menu opens.
        /// </summary>
        private void actionMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (Clipboard.ContainsData(ClipboardFontTableCompleteData.Sign))
            {
                printMenuItem.IsEnabled = true;
            }
            else
            {
                printMenuItem.IsEnabled = false;
            }
        }
        #endregion
    }

}
