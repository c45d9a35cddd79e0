/*
 * Holds the size and drawing state of an editable dot grid and switches its drawing tools. When
 * the DrawType setter is given one of the five known tools, it picks the matching cursor. If the
 * previous tool was SELECTION and a selection was being moved, it first copies the buffered cells
 * into the main grid. It then resets the selection state and redraws when the tool actually
 * changed. ColorType converts an integer code into the tri-state DotColor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Shapes;

namespace TelveBex.Views
{
    public partial class UIEditableGrid : UserControl, IComponentConnector
    {
        private int cursorRow;
        private int cursorColumn;
        private CursorTypes currentCursorType;

        /// <summary>
        /// Cells are indexed [x, y]. A cell whose Set is null is never overwritten when a moved
        /// selection is dropped.
        /// </summary>
        private Cell[,] cells;
        private bool isDrawing;
        /// <summary>
        /// Holds the moved selection as [i, j] offsets from cellPosition. Null entries leave the
        /// grid cell underneath unchanged.
        /// </summary>
        private bool?[,] cellBuffer;
        private Cell[,] cellsNotDrawable;

        private Rectangle[,] cellRectangles;
        private Rectangle[,] rectanglesNotDrawable;

        private int anchorIndex;

        private SelectionStates selectionState;

        private bool[,] FilledCells;

        public delegate void SelectDrawTypeDelegate(UIEditableGrid.DrawTypes dtype);
        public UIEditableGrid.SelectDrawTypeDelegate SelectDrawTypeDelegateCallback = null;

        internal Canvas DrawCanvas;
        internal MenuItem ContextMenuItem1;
        internal MenuItem ContextMenuItem2;
        internal MenuItem ContextMenuItem3;
        internal MenuItem ContextMenuCopy;
        internal MenuItem ClearMenuItem;
        internal MenuItem ContextMenuItem6;
        internal MenuItem ContextMenuItem7;
        internal MenuItem ContextMenuClear;

        private bool isInitialized;

        int numCellsYValue;
        public int NumCellsY { get { return numCellsYValue; } set { numCellsYValue = value; } }

        int numCellsXValue;
        public int NumCellsX { get { return numCellsXValue; } set { numCellsXValue = value; } }

        int numCellsXNotDrawableValue = 0;
        public int NumCellsXNotDrawable { get { return numCellsXNotDrawableValue; } set { numCellsXNotDrawableValue = value; } }

        private int baselineValue;
        public int Baseline { get { return baselineValue; } set { baselineValue = value; } }

        private int cachedCellSize;
        /// <summary>
        /// Declared with new, so inside this class Margin is this int backed by cachedCellSize, not
        /// the inherited layout Margin.
        /// </summary>
        private new int Margin { get { return cachedCellSize; } set { cachedCellSize = value; } } 
        private int dragStartX;
        /// <summary>
        /// Also hides the inherited Padding in the same way.
        /// </summary>
        private new int Padding { get { return dragStartX; } set { dragStartX = value; } } 
        private int dragStartY;
        private int Spacing { get { return dragStartY; } set { dragStartY = value; } } 
        private int indentValue;
        private int Indent { get { return indentValue; } set { indentValue = value; } } 

        private bool alreadyModifiedValue;
        public bool AlreadyModified { get { return alreadyModifiedValue; } set { alreadyModifiedValue = value; } }

        public DrawTypes DrawType
        {
            get
            {
                return CurrentTool;
            }

            set
            {
                // While disabled, the tool, the cursor and previousDrawType all stay unchanged.
                if (!IsEnabled)
                    return;
                CurrentTool = value;

                // Any other DrawTypes value leaves cursor null. The drop and cursor change are
                // then skipped, but a redraw can still happen below.
                CursorTypes? cursor = null;
                switch (CurrentTool)
                {
                    case DrawTypes.PENCIL:
                        cursor = CursorTypes.PENCIL;
                        break;

                    case DrawTypes.PAINT:
                        cursor = CursorTypes.PAINT;
                        break;

                    case DrawTypes.ERASE:
                        cursor = CursorTypes.ERASE;
                        break;

                    case DrawTypes.FILL:
                        cursor = CursorTypes.FILL;
                        break;

                    case DrawTypes.SELECTION:
                        cursor = CursorTypes.SELECTION;
                        break;
                }

                if (cursor.HasValue)
                {
                    // CurrentTool already holds the new value here, but previousDrawType still
                    // holds the old tool, so this test sees the tool being left.
                    if (previousDrawType == DrawTypes.SELECTION && selectionState == SelectionStates.MOVE_SELECTION)
                    {
                        for (int j = 0; j < gridSize.Height; ++j)
                        {
                            for (int i = 0; i < gridSize.Width; ++i)
                            {
                                if (!cellBuffer[i, j].HasValue)
                                    continue;
                                // For example, with cellPosition (3, 2), buffer entry [0, 1] lands
                                // on cells[3, 3].
                                int x = (int)(cellPosition.X + i);
                                int y = (int)(cellPosition.Y + j);
                                // Buffered cells that fall off the grid are dropped, and cells
                                // marked as ignored keep their state.
                                if (x >= 0 && x < NumCellsX && y >= 0 && y < NumCellsY && cells[x, y].Set.HasValue)
                                {
                                    cells[x, y].Set = cellBuffer[i, j];
                                }
                            }
                        }
                        selectionState = SelectionStates.NONE;
                        DrawEverything();
                    }
                    ChangeCursorType(cursor.Value);
                    selectionState = SelectionStates.NONE;
                }

                // Redraws only on a real tool change, so a drop followed by a tool change calls
                // DrawEverything twice.
                if (previousDrawType != CurrentTool)
                    DrawEverything();
                previousDrawType = CurrentTool;
            }
        }

        //True = ON, False = OFF, null = ignore

        public int ColorType { set {
            // Follows the convention above: 0 gives null (ignore), 1 gives true (ON), and every
            // other value, negatives included, gives false (OFF).
            switch (value)
            {
                case 0:
                    DotColor = null;
                    break;

                case 1:
                    DotColor = true;
                    break;

                default:
                    DotColor = false;
                    break;

            }
        } }
    }
}
