/*
 * Implements rectangular selection and moving of pixels for the grid editor, plus the cursor
 * changes that go with it. Mouse events drive Selection_Action through selectionState, in this
 * order: NONE, then SELECTION_IN_PROGRESS, then AREA_SELECTIONED, then MOVE_SELECTION, then back
 * to NONE. On entering MOVE_SELECTION the selected set pixels are cleared from cells and held in
 * cellBuffer. They are stamped back at cellPosition when the user presses outside the block.
 * ClickOutside lets callers finish either state, and ChangeCursorType keeps the pointer in step
 * with the current state.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;

namespace TelveBex.Views
{
    /// <summary>
    /// Interaction logic for UIEditableGrid.xaml
    /// </summary>
    public partial class UIEditableGrid : UserControl
    {
        /// <summary>
        /// mbl is the button state and pos is the pointer position in pixels. bMooving separates a
        /// press (false) from pointer movement or release (true).
        /// </summary>
        public void Selection_Action(MouseButtonState mbl, Point pos, bool bMooving)
        {
            if (!bMooving)
            {
                if (mbl != MouseButtonState.Pressed)
                    return;

                // A press on an existing selection either lifts it for moving or discards it, in
                // which case control falls through and starts a new selection.
                if (selectionState == SelectionStates.AREA_SELECTIONED)
                {
                    Rect selectionRectangle = new Rect();
                    // Cell coordinates are scaled by Margin horizontally and Padding vertically to
                    // get pixels. For example, start (2,3), end (5,7) and both values 10 give a
                    // rectangle at (20,30), 30 by 40.
                    selectionRectangle.Location = new Point(selectionStart.X * Margin, selectionStart.Y * Padding);
                    selectionRectangle.Width = (selectionEnd.X - selectionStart.X) * Margin;
                    selectionRectangle.Height = (selectionEnd.Y - selectionStart.Y) * Padding;

                    if (selectionRectangle.Contains(pos))
                    {
                        // The undo snapshot is taken before any pixel is cleared, so undo restores the
                        // grid as it was before the lift.
                        SaveUndo();
                        AlreadyModified = true;

                        ChangeCursorType(CursorTypes.GRABBER);
                        // Clearing dragStartPoint makes the first drag event record its own
                        // anchor.
                        dragStartPoint = null;

                        // moveOrigin is the block's cell position when the drag begins;
                        // cellPosition follows the pointer.
                        cellPosition = moveOrigin = new Point(selectionStart.X, selectionStart.Y);

                        gridSize.Width = Math.Abs(selectionEnd.X - selectionStart.X);
                        gridSize.Height = Math.Abs(selectionEnd.Y - selectionStart.Y);

                        cellBuffer = new bool?[(int)gridSize.Width, (int)gridSize.Height];

                        for (int y = 0; y < gridSize.Height; y++)
                        {
                            for (int x = 0; x < gridSize.Width; x++)
                            {
                                // Lifting clears each set pixel in the grid. The buffer keeps true
                                // for set pixels and null for everything else, so a drop only
                                // stamps set pixels and never erases what lies under the block.
                                bool? value = cells[(int)selectionStart.X + x, (int)selectionStart.Y + y].Set;

                                if (value == true)
                                    cells[(int)selectionStart.X + x, (int)selectionStart.Y + y].Set = false;

                                if (value == false)
                                    value = null;

                                cellBuffer[x, y] = value;
                            }
                        }

                        selectionState = SelectionStates.MOVE_SELECTION;
                    }
                    else
                    {
                        selectionState = SelectionStates.NONE;
                    }
                }
                else if (selectionState == SelectionStates.MOVE_SELECTION)
                {
                    // The hit test uses the block's current position, which may differ from the
                    // original selection.
                    Rect rect = new Rect();
                    rect.Location = new Point(cellPosition.X * Margin, cellPosition.Y * Padding);
                    rect.Width = gridSize.Width * Margin;
                    rect.Height = gridSize.Height * Padding;

                    if (rect.Contains(pos))
                    {
                        ChangeCursorType(CursorTypes.GRABBER);
                        // Re-anchoring at the current position lets the next drag continue from
                        // where the block now sits.
                        moveOrigin.X = cellPosition.X;
                        moveOrigin.Y = cellPosition.Y;
                        dragStartPoint = null;
                    }
                    else
                    {
                        // Pressing outside drops the block. Buffer cells are skipped if they are
                        // null, fall off the grid, or land on a cell whose Set is null.
                        for (int y = 0; y < gridSize.Height; y++)
                        {
                            for (int x = 0; x < gridSize.Width; x++)
                            {
                                if (!cellBuffer[x, y].HasValue)
                                    continue;

                                int targetX = (int)(cellPosition.X + x);
                                int targetY = (int)(cellPosition.Y + y);

                                if (targetX < 0 || targetX >= NumCellsX || targetY < 0 || targetY >= NumCellsY)
                                    continue;

                                if (cells[targetX, targetY].Set.HasValue)
                                    cells[targetX, targetY].Set = cellBuffer[x, y];
                            }
                        }

                        selectionState = SelectionStates.NONE;
                        DrawEverything();
                        // Returning here means the same press does not also start a new selection.
                        return;
                    }
                }

                if (selectionState == SelectionStates.NONE)
                {
                    // The anchor snaps to a cell corner, and start and end coincide until the
                    // pointer moves.
                    selectionStart = selectionEnd = GetNearestCornerForSelection((int)pos.X, (int)pos.Y);
                    selectionState = SelectionStates.SELECTION_IN_PROGRESS;
                    DrawEverything();
                }
                return;
            }

            if (mbl == MouseButtonState.Pressed)
            {
                if (selectionState == SelectionStates.SELECTION_IN_PROGRESS)
                {
                    // During a drag only the end corner moves, so the rectangle may run backwards
                    // until it is normalized on release.
                    selectionEnd = GetNearestCornerForSelection((int)pos.X, (int)pos.Y);
                }
                else if (selectionState == SelectionStates.MOVE_SELECTION)
                {
                    if (!dragStartPoint.HasValue)
                        dragStartPoint = pos;

                    // The pixel offset from the first drag point is added to the block's starting
                    // pixel position and converted back to a cell.
                    int xDiff = (int)(pos.X - dragStartPoint.Value.X);
                    int yDiff = (int)(pos.Y - dragStartPoint.Value.Y);

                    cellPosition = GetCurrentCellPos((int)(moveOrigin.X * Margin) + xDiff,
                                                     (int)(moveOrigin.Y * Padding) + yDiff);

                    // Only the right and bottom edges are clamped. For example, 10 cells across
                    // with a block 4 wide at X 8 gives X 6. Negative positions are left as is, and
                    // the drop skips cells that fall outside the grid.
                    if (cellPosition.X + gridSize.Width > NumCellsX)
                        cellPosition.X = NumCellsX - gridSize.Width;

                    if (cellPosition.Y + gridSize.Height > NumCellsY)
                        cellPosition.Y = NumCellsY - gridSize.Height;
                }

                DrawEverything();
            }
            else if (mbl == MouseButtonState.Released)
            {
                if (selectionState == SelectionStates.SELECTION_IN_PROGRESS)
                {
                    // Normalizing on release ensures start is the top-left corner, which the width
                    // and height arithmetic used for lifting depends on.
                    selectionState = SelectionStates.AREA_SELECTIONED;
                    NormalizeSelection();
                    DrawEverything();
                }
                else if (selectionState == SelectionStates.MOVE_SELECTION)
                {
                    // Releasing after a move only updates the cursor; the pixels stay lifted until
                    // the next press outside the block.
                    Rect moveRect = new Rect();
                    moveRect.Location = new Point(cellPosition.X * Margin, cellPosition.Y * Padding);
                    moveRect.Height = gridSize.Height * Padding;
                    moveRect.Width = gridSize.Width * Margin;

                    if (moveRect.Contains(pos))
                        ChangeCursorType(CursorTypes.GRAB);
                    else
                        ChangeCursorType(CursorTypes.SELECTION);
                }
                else if (selectionState == SelectionStates.AREA_SELECTIONED)
                {
                    Rect areaRect = new Rect();
                    areaRect.Location = new Point(selectionStart.X * Margin, selectionStart.Y * Padding);
                    areaRect.Width = (selectionEnd.X - selectionStart.X) * Margin;
                    areaRect.Height = (selectionEnd.Y - selectionStart.Y) * Padding;

                    if (areaRect.Contains(pos))
                        ChangeCursorType(CursorTypes.GRAB);
                    else
                        ChangeCursorType(CursorTypes.SELECTION);
                }
            }
        }

        /// <summary>
        /// Finishes any pending selection when the user clicks outside the control. The other
        /// states are left unchanged.
        /// </summary>
        public void ClickOutside()
        {
            switch (selectionState)
            {
                case SelectionStates.AREA_SELECTIONED:
                    {
                        selectionState = SelectionStates.NONE;
                        DrawEverything();
                        break;
                    }
                case SelectionStates.MOVE_SELECTION:
                    {
                        // Fakes a press at a point meant to lie outside the block, so the drop
                        // branch of Selection_Action stamps the pixels back and resets the state.
                        Selection_Action(MouseButtonState.Pressed, new Point(double.NegativeInfinity, double.NegativeInfinity), false);
                        break;
                    }
            }
        }

        /// <summary>
        /// Reorders the corners so start holds the minimum and end holds the maximum on each axis,
        /// truncated to whole cells. The originals are copied first because start is overwritten
        /// before end is computed. For example, start (5,7) and end (2,3) become (2,3) and (5,7).
        /// </summary>
        public void NormalizeSelection()
        {
            int temp = (int)selectionStart.X;
            int temp2 = (int)selectionStart.Y;

            int temp3 = (int)selectionEnd.X;
            int temp4 = (int)selectionEnd.Y;

            selectionStart.X = (int)Math.Min(selectionStart.X, selectionEnd.X);
            selectionStart.Y = (int)Math.Min(selectionStart.Y, selectionEnd.Y);

            selectionEnd.X = (int)Math.Max(temp, temp3);

            selectionEnd.Y = (int)Math.Max(temp2, temp4);
        }

        /// <summary>
        /// The tool or drag mode that sets the pointer shape. GRAB marks hovering over a selection
        /// and GRABBER marks an active lift or drag.
        /// </summary>
        public enum CursorTypes
        {
            NONE = 0,
            PENCIL,
            PAINT,
            FILL,
            ERASE,
            SELECTION,
            GRAB,
            GRABBER
        }

        /// <summary>
        /// Stores the requested type and applies a matching cursor. Built-in WPF cursors are used
        /// where they fit; the eraser and grab shapes come from .cur files in the application's
        /// cursors folder.
        /// </summary>
        public void ChangeCursorType(CursorTypes cType)
        {
            // When the control is disabled the call returns early, so neither the stored type nor
            // the cursor changes.
            if (!this.IsEnabled)
                return;

            string cursorsDir = App.GetCursorsDir();

            if (currentCursorType != cType)
                currentCursorType = cType;
            CursorTypes type = currentCursorType;

            if (this.IsEnabled)
            {
                switch (type)
                {
                    case CursorTypes.NONE:
                        this.Cursor = Cursors.Arrow;
                        break;
                    case CursorTypes.PENCIL:
                        this.Cursor = Cursors.Pen;
                        break;
                    case CursorTypes.PAINT:
                        this.Cursor = Cursors.Pen;
                        break;
                    case CursorTypes.FILL:
                        this.Cursor = System.Windows.Input.Cursors.Pen;
                        break;
                    case CursorTypes.ERASE:
                        this.Cursor = GenericFunctions.LoadCursorFromResource(cursorsDir + "\\Eraser.cur");
                        break;
                    case CursorTypes.SELECTION:
                        this.Cursor = System.Windows.Input.Cursors.Cross;
                        break;
                    case CursorTypes.GRAB:
                        this.Cursor = GenericFunctions.LoadCursorFromResource(cursorsDir + "\\Grab.cur");
                        break;
                    case CursorTypes.GRABBER:
                        this.Cursor = GenericFunctions.LoadCursorFromResource(cursorsDir + "\\Grabber.cur");
                        break;
                    default:
                        // Any value outside the enum falls back to the pen cursor.
                        this.Cursor = Cursors.Pen;
                        break;
                }
            }
        }
    }
}
