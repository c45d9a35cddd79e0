/*
 * Routes mouse input on the drawing canvas to the active tool and applies that tool's edit to the
 * dot grid. The down, up and move handlers all dispatch on CurrentTool and pass the left button
 * state and the canvas-relative point. The tool methods turn that point into a cell with
 * GetCurrentCellPos. The pencil and block tools share HoverCell, so a drag saves undo and redraws
 * only when the cursor enters a new cell, and releasing the button resets it. Every edit calls
 * SaveUndo before changing dots and DrawEverything afterwards.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TelveBex.Views
{
    /// <summary>
    /// UIEditableGrid.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UIEditableGrid
    {
        /// <summary>
        /// The grid is rebuilt before drawing so that the redraw uses cell geometry for the new
        /// size.
        /// </summary>
        protected void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            BuildGrid();
            DrawEverything();
        }

        /// <summary>
        /// AlreadyModified is set on any press, whatever the tool. Fill is handled only here, so
        /// one click gives exactly one fill. Selection gets false here and on release, and true
        /// only while moving.
        /// </summary>
        private void OnCanvasMouseDown(object sender, MouseButtonEventArgs e)
        {
            AlreadyModified = true;
            if (CurrentTool == DrawTypes.PENCIL)
            {
                Pencil_Action(e.LeftButton, e.GetPosition(DrawCanvas));
            }
            if (CurrentTool == DrawTypes.PAINT)
            {
                PaintAndErase_Action(e.LeftButton, e.GetPosition(DrawCanvas), false);
            }
            if (CurrentTool == DrawTypes.ERASE)
            {
                PaintAndErase_Action(e.LeftButton, e.GetPosition(DrawCanvas), true);
            }
            if (CurrentTool == DrawTypes.FILL)
            {
                Fill_Action(e.LeftButton, e.GetPosition(DrawCanvas));
            }
            if (CurrentTool == DrawTypes.SELECTION)
            {
                Selection_Action(e.LeftButton, e.GetPosition(DrawCanvas), false);
            }
        }

        private void OnCanvasMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (CurrentTool == DrawTypes.PENCIL)
            {
                Pencil_Action(e.LeftButton, e.GetPosition(DrawCanvas));
            }
            if (CurrentTool == DrawTypes.PAINT)
            {
                PaintAndErase_Action(e.LeftButton, e.GetPosition(DrawCanvas), false);
            }
            if (CurrentTool == DrawTypes.ERASE)
            {
                PaintAndErase_Action(e.LeftButton, e.GetPosition(DrawCanvas), true);
            }
            if (CurrentTool == DrawTypes.SELECTION)
            {
                Selection_Action(e.LeftButton, e.GetPosition(DrawCanvas), false);
            }
        }

        /// <summary>
        /// Move events reach the tools whatever the button state is. The tools edit only while the
        /// left button is Pressed, so moving without a press just resets HoverCell.
        /// </summary>
        private void OnCanvasMouseMove(object sender, MouseEventArgs e)
        {
            if (CurrentTool == DrawTypes.PENCIL)
            {
                Pencil_Action(e.LeftButton, e.GetPosition(DrawCanvas));
            }
            if (CurrentTool == DrawTypes.PAINT)
            {
                PaintAndErase_Action(e.LeftButton, e.GetPosition(DrawCanvas), false);
            }
            if (CurrentTool == DrawTypes.ERASE)
            {
                PaintAndErase_Action(e.LeftButton, e.GetPosition(DrawCanvas), true);
            }
            if (CurrentTool == DrawTypes.SELECTION)
            {
                Selection_Action(e.LeftButton, e.GetPosition(DrawCanvas), true);
            }
        }

        public void Pencil_Action(MouseButtonState mbl, Point pos)
        {
            if (mbl == MouseButtonState.Pressed)
            {
                // Comparing with HoverCell stops repeated move events over the same cell from
                // stacking undo entries or redrawing.
                Point curPos = GetCurrentCellPos((int)pos.X, (int)pos.Y);
                if (curPos == HoverCell)
                    return;
                SaveUndo();
                AlreadyModified = true;
                HoverCell = curPos;
                SetDotColor(curPos, DotColor, false);
                DrawEverything();
            }
            else
                HoverCell = new Point(-1, -1);
        }

        public void PaintAndErase_Action(MouseButtonState mbl, Point pos, bool bIsEraser)
        {
            // The block's top-left corner is clamped so the whole GridSize block stays inside the
            // grid. For example, with NumCellsX 32, a width of 4 and the cursor on column 30, X
            // becomes 28 and the block covers columns 28 to 31.
            CurrentCell = GetCurrentCellPos((int)pos.X, (int)pos.Y);
            if (CurrentCell.X + GridSize.Width > NumCellsX)
                CurrentCell.X = NumCellsX - GridSize.Width;
            if (CurrentCell.Y + GridSize.Height > NumCellsY)
                CurrentCell.Y = NumCellsY - GridSize.Height;
            if (mbl == MouseButtonState.Pressed)
            {
                if (CurrentCell == HoverCell)
                    return;
                SaveUndo();
                AlreadyModified = true;
                HoverCell = CurrentCell;
                int offsetY, offsetX;
                for (offsetY = 0; offsetY < GridSize.Height; offsetY++)
                {
                    for (offsetX = 0; offsetX < GridSize.Width; offsetX++)
                    {
                        // Erase always clears the cells. Paint uses DotColor, or true when
                        // DotColor is null.
                        if (bIsEraser)
                            SetDotColor(new Point(CurrentCell.X + offsetX, CurrentCell.Y + offsetY), false, false);
                        else
                            SetDotColor(new Point(CurrentCell.X + offsetX, CurrentCell.Y + offsetY), DotColor ?? true, false);
                    }
                }
                DrawEverything();
            }
            else
            {
                // Releasing clears HoverCell so that pressing again on the same cell paints it.
                // This redraw also runs on every move made without a press.
                HoverCell = new Point(-1, -1);
                DrawEverything();
            }
        }

        public void Fill_Action(MouseButtonState mbl, Point pos)
        {
            if (mbl == MouseButtonState.Pressed)
            {
                SaveUndo();
                AlreadyModified = true;
                Point curPos = GetCurrentCellPos((int)pos.X, (int)pos.Y);
                // A fresh array tracks the cells the fill has visited.
                FilledCells = new bool[NumCellsX, NumCellsY];
                for (int j = 0; j < NumCellsY; j++)
                    for (int i = 0; i < NumCellsX; i++)
                        FilledCells[i, j] = false;
                // FillCellNear starts at the clicked cell and is given that cell's current Set
                // value. That value must not be null here, or reading Value throws.
                FillCellNear(curPos, DotColor, cells[(int)curPos.X, (int)curPos.Y].Set.Value);
                DrawEverything();
            }
        }
    }
}
