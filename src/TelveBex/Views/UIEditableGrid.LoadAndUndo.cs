/*
 * Shows one font character as a grid of square cells, loads a character's bitmask into it and
 * writes the grid back into the character. BuildGrid sizes the cells from the control's measured
 * size and creates new cell arrays only while isDrawing is false. LoadFont clears that flag so
 * each new character gets fresh arrays, then copies its bits in. Edits are saved as snapshots by
 * SaveUndo into a capped list, and redo states go into a second list with the same cap. The
 * context menu enables its items from these lists and the selection state, then dispatches each
 * click by the item's numeric Tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

using TelveBex.Models;
using TelveBex.Models.ToolsItems;

namespace TelveBex.Views
{
    public partial class UIEditableGrid : UserControl
    {
        #region PROPERTIES
        private Brush FillBrush2 = Brushes.Black;
        private Brush FillBrush = Brushes.Transparent;
        private Brush AreaBrush = Brushes.LightGray;
        private Brush backgroundBrush = Brushes.Red;
        private Brush cellBrush = Brushes.Blue;
        private Brush selectionBrush = Brushes.Transparent;
        #endregion PROPERTIES
        #region private Variables

        /* the window size (for resizing, it might be redundant with this.Width...) */
        private int availableWidth = -1;
        /// <summary>
        /// -1 means the control has not been measured yet; BuildGrid records ActualWidth and
        /// ActualHeight only on its first call and reuses them after that.
        /// </summary>
        private int availableHeight = -1;
       
        /* the cells pixel size */
        private Size GridSize = new Size(2, 2);
        /// <summary>
        /// (-1, -1) is outside every valid cell index, so no cell matches at start.
        /// </summary>
        private Point CurrentCell = new Point(-1, -1);
        private Point HoverCell = new Point(-1, -1);

        private DrawTypes CurrentTool = DrawTypes.PENCIL;
        private DrawTypes previousDrawType = DrawTypes.NONE;

        private Boolean? DotColor = null;

        /* ***********************************************************
         * undo/redo
         ********************************************************** */
        private List<Boolean?[,]> undoHistory = new List<Boolean?[,]>();
        private List<Boolean?[,]> redoHistory = new List<Boolean?[,]>();

        /// <summary>
        /// Caps both undoHistory and redoHistory; when a list is full, its oldest entry is dropped
        /// before a new one is added.
        /// </summary>
        private int undoLimit = 5;

        Point selectionStart = new Point(0, 0);
        Point selectionEnd = new Point(0, 0);
        Point? dragStartPoint = null;
        Point moveOrigin = new Point(0, 0);
        Point cellPosition = new Point(0, 0);
        Size gridSize = new Size(0, 0);
        #endregion

        public UIEditableGrid()
        {
            InitializeComponent();

            /* ***********************************************************
             * hardcoded for now
             * ********************************************************** */
            NumCellsY = 24;
            // Starts with a 16 by 24 grid, baseline 3 and no extra columns. isDrawing is false, so
            // the first BuildGrid creates the cell arrays instead of reusing them.
            NumCellsX = 16;
            Baseline = 3;
            NumCellsXNotDrawable = 0;
            isDrawing = false;
            CurrentTool = DrawTypes.PENCIL;
            DotColor = null;
            SizeChanged += OnWindowSizeChanged;
            AlreadyModified = false;
            ChangeCursorType(CursorTypes.PENCIL);
         }

        /// <summary>
        /// Inits the Rectangle (small square) cells and grids
        /// </summary>
        private void BuildGrid()
         {
            // Runs layout first so ActualWidth and ActualHeight hold real values before they are
            // recorded.
            UpdateLayout();
            cursorRow = cursorColumn = 0;

            if (availableWidth == -1)
            {
                availableWidth = (int)ActualWidth;
                availableHeight = (int)ActualHeight;
            }

            // Margin and Padding hold the cell width and height in pixels. Integer division
            // truncates, e.g. 330 / 16 = 20.
            Margin = availableWidth / (NumCellsX + NumCellsXNotDrawable);
            Padding = availableHeight / NumCellsY;

            // Both take the smaller value so cells stay square. With a 400x480 area and 16x24
            // cells, width gives 25 and height gives 20, so both become 20.
            if (Margin >= Padding) Margin = Padding;
            else if (Margin < Padding) Padding = Margin;

            // Total grid size in pixels, e.g. 16 * 20 = 320 wide and 24 * 20 = 480 high; it
            // becomes the control's Width and Height below.
            cursorRow = (NumCellsX + NumCellsXNotDrawable) * Margin;
            cursorColumn = NumCellsY * Padding;

            // Arrays are created only on a fresh build; when isDrawing is already true, the loops
            // below just move and resize the existing cells, so their Set values survive a resize.
            if (isDrawing != true)
            {
                cells = new Cell[NumCellsX, NumCellsY];
                cellRectangles = new System.Windows.Shapes.Rectangle[NumCellsX, NumCellsY];

                cellsNotDrawable = new Cell[NumCellsXNotDrawable, NumCellsY];
                rectanglesNotDrawable = new System.Windows.Shapes.Rectangle[NumCellsXNotDrawable, NumCellsY];

                anchorIndex = 0;
            }

            for (int y = 0; y < NumCellsY; y++)
            {
                for (int x = 0; x < NumCellsX; x++)
                {
                    if (isDrawing != true)
                        cells[x, y] = new Cell();

                    cells[x, y].Pos.X = x * Margin;
                    cells[x, y].Pos.Y = y * Padding;

                    cells[x, y].Size.Width = Margin;
                    cells[x, y].Size.Height = Padding;
                }

                // Extra columns after the drawable ones sit to the right and are stored from index
                // 0 in cellsNotDrawable. Set is forced to null so they never hold pixel data.
                for (int x = NumCellsX; x < (NumCellsX + NumCellsXNotDrawable); x++)
                {
                    if (isDrawing != true)
                        cellsNotDrawable[x - NumCellsX, y] = new Cell();

                    cellsNotDrawable[x - NumCellsX, y].Pos.X = x * Margin;
                    cellsNotDrawable[x - NumCellsX, y].Pos.Y = y * Padding;

                    cellsNotDrawable[x - NumCellsX, y].Size.Width = Margin;
                    cellsNotDrawable[x - NumCellsX, y].Size.Height = Padding;
                    cellsNotDrawable[x - NumCellsX, y].Set = null;
                }
            }

            // This needs at least one cell in each direction, because the last cell is indexed.
            // Spacing equals the full width, e.g. 15 * 20 + 20 * (1 + 0) = 320, and Indent equals
            // the full height.
            Spacing = (int)cells[NumCellsX - 1, NumCellsY - 1].Pos.X + Margin * (1 + NumCellsXNotDrawable);
            Indent = (int)cells[NumCellsX - 1, NumCellsY - 1].Pos.Y + Padding;

            // Later calls, such as after a size change, keep the existing cells.
            isDrawing = true;
            this.Width = cursorRow;
            this.Height = cursorColumn;

            DrawEverything();

            /* resetto gli undo */
            undoHistory = new List<Boolean?[,]>();
        }


        
        /// <summary>
        /// This function is used to load an external Font on the grid
        /// Input is the indexed character (numbered bitmask), the number of columns and rows,
        /// and an optional column offset (positive or negative)
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="SizeX"></param>
        /// <param name="SizeY"></param>
        public void LoadFont(CharData ch, int SizeX, int SizeY, int dxMargin, byte baseline)
        {
            // Loading a character counts as unmodified.
            AlreadyModified = false;

            NumCellsX = SizeX;
            // Only a negative offset changes the width: SizeX 16 with dxMargin -2 gives 14
            // columns, while a positive offset leaves 16.
            if (dxMargin < 0)
                NumCellsX = SizeX + dxMargin;
            else
                NumCellsX = SizeX;

            NumCellsY = SizeY;
            Baseline = baseline;

            /* First, set Grid "active" cells (the Bitmask of the Char) */
            isDrawing = false;
            // With isDrawing false, BuildGrid builds new arrays sized for this character.
            BuildGrid();

            /* Now, retrieve info from Char Bitmask */
            bool[,] tempBitmask = ch.GetFontMask();
            // The mask must be at least NumCellsX by NumCellsY, or indexing throws.
            for (int y = 0; y < NumCellsY; y++)
            {
                for (int x = 0; x < NumCellsX; x++)
                {
                    cells[x, y].Set = tempBitmask[x, y];

                    cells[x, y].Pos.X = x * Margin;
                    cells[x, y].Pos.Y = y * Padding;

                    cells[x, y].Size.Width = Margin;
                    cells[x, y].Size.Height = Padding;
                }
            }

            // Reapplies selection mode through DrawType so it carries over to the newly loaded
            // character.
            if (CurrentTool == DrawTypes.SELECTION) DrawType = DrawTypes.SELECTION;

            DrawEverything();

            /* resetto gli undo */
            undoHistory = new List<Boolean?[,]>();
            redoHistory.Clear();
        }


        /// <summary>
        /// This function is used to update the Font with the grid state...
        /// Input is the indexed Char (numbered bitmask), the number of columns and rows,
        /// and an optional column offset (positive or negative)
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="SizeX"></param>
        /// <param name="SizeY"></param>
        public void UpdateFont(ref CharData ch, int SizeX, int SizeY, int dxMargin, byte baseline)
        {
            // Writing back counts as saving, so the grid is unmodified again.
            AlreadyModified = false;

            // Uses the same width rule as LoadFont, so the mask has exactly the columns the grid
            // was built with.
            int fixed_x = SizeX;
            if (dxMargin < 0)
                fixed_x = SizeX + dxMargin;

            int fixSizeY = SizeY;
            bool[,] tempBitmask = new bool[fixed_x, fixSizeY];

            for (int y = 0; y < fixSizeY; y++)
            {
                for (int x = 0; x < fixed_x; x++)
                {
                    // Only true becomes a set pixel; both false and null become false.
                    if (cells[x, y].Set == true)
                        tempBitmask[x, y] = true;
                    else
                        tempBitmask[x, y] = false;
                }
            }
            ch.SetFontMask(tempBitmask);
        }


        /// <summary>
        /// This function is used to Save pixel undo previous state...
        /// Will save at MOUSE RELEASE!
        /// </summary>
        public void SaveUndo()
        {
            /* flush di redo se si iniz adisegnare senza aver sistemato... */
            redoHistory.Clear();

            // The snapshot holds each cell's Set value, so later edits to the cells do not change
            // it.
            Boolean?[,] tempHistory = new Boolean?[NumCellsX, NumCellsY];
            for (int y = 0; y < NumCellsY; y++)
            {
                for (int x = 0; x < NumCellsX; x++)
                {
                    // New edits branch away from any undone states, so the redo chain is cleared
                    // before the snapshot is taken.
                    tempHistory[x, y] = cells[x, y].Set;
                }
            }

            // At the limit of 5, entry 0 (the oldest) is removed first, so the list never grows
            // past 5.
            if (undoHistory.Count >= undoLimit)
            {
                /* no undo wanted ... free room */
                undoHistory.RemoveAt(0);
            }
            undoHistory.Add(tempHistory);
        }

        public void SaveRedo(Boolean?[,] redogrid)
        {
            if (redoHistory.Count >= undoLimit)
            {
                /* no undo wanted ... free room */
                redoHistory.RemoveAt(0);
            }
            // Stores the array it is given. The caller supplies the grid state to restore on redo.
            redoHistory.Add(redogrid);
        }
        #region MenuFunctions
        #region Command

        private void UpdateMenuState(object sender, RoutedEventArgs e)
        {
            // The first item depends on undo history and the second on redo history.
            if (undoHistory.Count != 0)
                ContextMenuItem1.IsEnabled = true;
            else
                ContextMenuItem1.IsEnabled = false;

            if (redoHistory.Count != 0)
                ContextMenuItem2.IsEnabled = true;
            else
                ContextMenuItem2.IsEnabled = false;

            // The selection-based items are enabled only when an area is selected.
            if (selectionState == SelectionStates.AREA_SELECTIONED)
                ContextMenuItem3.IsEnabled = true;
            else
                ContextMenuItem3.IsEnabled = false;

            // These items are always enabled, whatever the history or selection.
            ClearMenuItem.IsEnabled = true;

            if (selectionState == SelectionStates.AREA_SELECTIONED)
                ContextMenuCopy.IsEnabled = true;
            else
                ContextMenuCopy.IsEnabled = false;

            if (selectionState == SelectionStates.AREA_SELECTIONED)
                ContextMenuItem6.IsEnabled = true;
            else
                ContextMenuItem6.IsEnabled = false;

            ContextMenuItem7.IsEnabled = true;

            if (selectionState == SelectionStates.AREA_SELECTIONED)
                ContextMenuClear.IsEnabled = true;
            else
                ContextMenuClear.IsEnabled = false;
        }
        #endregion

        private void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            // Ignores senders that are not MenuItems.
            if (!(sender is MenuItem item))
                return;

            // Tag must hold a number; 1 to 8 pick an action and any other number does nothing.
            int MenuItemTag = Convert.ToInt32(item.Tag.ToString());
            switch (MenuItemTag)
            {
                case 1:
                    Undo();
                    break;
                case 2:
                    Redo();
                    break;
                case 3:
                    Cut();
                    break;
                case 4:
                    Copy(false);
                    break;
                case 5:
                    Paste();
                    break;
                case 6:
                    Canc();
                    break;
                case 7:
                    SelectAll();
                    break;
                case 8:
                    SelectNone();
                    break;
                default:
                    break;
            }
        }
        #endregion

        public void SelectAll()
        {
            // Asks to switch to the selection tool. If the tool did not become SELECTION, nothing
            // is selected.
            SelectDrawTypeDelegateCallback(DrawTypes.SELECTION);

            if (CurrentTool != DrawTypes.SELECTION) return;
            selectionStart.X = 0; selectionStart.Y = 0;
            // Covers the whole grid, e.g. (0,0) to (16,24) for 16x24 cells, before normalising and
            // redrawing.
            selectionEnd.X = (int)NumCellsX; selectionEnd.Y = (int)NumCellsY;
            selectionState = SelectionStates.AREA_SELECTIONED;
            NormalizeSelection();
            DrawEverything();
        }
    }
}
