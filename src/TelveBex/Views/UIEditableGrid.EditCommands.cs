/*
 * Edit commands for the grid: clearing, undo and redo, and copying or cutting a selected
 * rectangle. Undo and redo restore whole-grid snapshots of nullable cell states, and Undo hands
 * the current grid state to SaveRedo before restoring the popped snapshot. Canc, Copy and Cut read the shared selection state and its
 * start and end points, and act only once an area has been selected. Every command ends by calling
 * DrawEverything so the screen matches the cells. Null cells are never changed and are never
 * copied.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TelveBex.Models;

namespace TelveBex.Views
{
    public partial class UIEditableGrid : UserControl
    {
        #region Menu系

        /// <summary>
        /// This only takes effect while the selection tool is active; with any other tool, the
        /// current selection is left as it is.
        /// </summary>
        public void SelectNone()
        {
            if (this.CurrentTool != DrawTypes.SELECTION)
                return;

            this.selectionState = SelectionStates.NONE;
            this.DrawEverything();
        }

        public void Undo()
        {
            if (!this.IsEnabled)
                return;
            if (this.undoHistory.Count == 0)
                return;

            // The newest snapshot is the last list element, so history works as a stack.
            int undopos = this.undoHistory.Count - 1;

            bool?[,] cell = this.undoHistory[undopos];

            // The current state goes to the redo history before the snapshot is restored, so Redo
            // can return to it.
            bool?[,] current = new bool?[this.NumCellsX, this.NumCellsY];
            for (int iy = 0; iy < this.NumCellsY; ++iy)
            {
                for (int ix = 0; ix < this.NumCellsX; ++ix)
                {
                    current[ix, iy] = this.cells[ix, iy].Set;
                }
            }
            this.SaveRedo(current);

            this.undoHistory.RemoveAt(undopos);

            // The snapshot is copied back cell by cell, so it must cover at least NumCellsX by
            // NumCellsY.
            for (int iy = 0; iy < this.NumCellsY; ++iy)
            {
                for (int ix = 0; ix < this.NumCellsX; ++ix)
                {
                    this.cells[ix, iy].Set = cell[ix, iy];
                }
            }
            this.DrawEverything();
        }
        //ヒント Undobackに格納された、ひとつ前を取り出し
        //格納されているアンドゥオブジェクトをデータに変換

        public void Redo()
        {
            if (!this.IsEnabled)
                return;
            if (this.redoHistory.Count == 0)
                return;

            // Redo pops the newest redo snapshot the same way but records nothing in the undo
            // history.
            int redopos = this.redoHistory.Count - 1;

            bool?[,] cell = this.redoHistory[redopos];

            this.redoHistory.RemoveAt(redopos);

            for (int iy = 0; iy < this.NumCellsY; ++iy)
            {
                for (int ix = 0; ix < this.NumCellsX; ++ix)
                {
                    this.cells[ix, iy].Set = cell[ix, iy];
                }
            }
            this.DrawEverything();
        }

        public void Cut()
        {
            if (!this.IsEnabled)
                return;

            // Cutting is a copy that also clears each copied cell, under the same enabled and
            // selection checks.
            if (this.selectionState == SelectionStates.AREA_SELECTIONED)
            {
                this.SaveUndo();
                this.AlreadyModified = true;
            }
            this.Copy(true);
        }

        public void Canc()
        {
            if (!this.IsEnabled)
                return;

            int startx;
            int starty;
            // The snapshot and the modified flag come after the selection check, so neither happens
            // when nothing is selected.
            if (this.selectionState == SelectionStates.AREA_SELECTIONED)
            {
                this.SaveUndo();

                this.AlreadyModified = true;

                starty = (int)this.selectionStart.Y;
                // The end coordinates are exclusive, so a selection from (2,1) to (5,3) clears
                // columns 2 to 4 of rows 1 and 2.
                for (; starty < (int)this.selectionEnd.Y; starty++)
                {
                    startx = (int)this.selectionStart.X;
                    for (; startx < (int)this.selectionEnd.X; startx++)
                    {
                        if (this.cells[startx, starty].Set != null)
                            this.cells[startx, starty].Set = false;
                    }
                }
                this.selectionState = SelectionStates.NONE;
                this.DrawEverything();
            }
        }

        /// <summary>
        /// Unlike the other commands, this ignores IsEnabled, saves no undo snapshot, and returns
        /// quietly before the grid exists.
        /// </summary>
        public void ClearAll()
        {
            var startx = 0;
            if (this.cells == null)
                return;

            this.AlreadyModified = true;

            var starty = 0;
            for (; starty < NumCellsY; starty++)
            {
                for (startx = 0; startx < NumCellsX; startx++)
                {
                    if (this.cells[startx, starty].Set == null) continue;
                    this.cells[startx, starty].Set = false;
                }
            }
            this.DrawEverything();
        }

        public void Copy(bool bCut)
        {
            if (!this.IsEnabled)
                return;

            if (this.selectionState != SelectionStates.AREA_SELECTIONED)
                return;

            // With a start of (2,1) and an end of (5,3), width is 3 and height is 2, giving six
            // bytes in row order.
            int width = (int)this.selectionEnd.X - (int)this.selectionStart.X;
            int height = (int)this.selectionEnd.Y - (int)this.selectionStart.Y;

            ClipboardData cbd = new ClipboardData();

            cbd.Width = width;
            cbd.Height = height;

            List<Byte> bs = new List<Byte>();

            for (int iy = (int)this.selectionStart.Y; iy < (int)this.selectionEnd.Y; iy++)
            {
                for (int ix = (int)this.selectionStart.X; ix < (int)this.selectionEnd.X; ix++)
                {
                    // A null cell adds no byte, so the buffer is shorter than Width times Height
                    // whenever the selection holds null cells.
                    if (this.cells[ix, iy].Set != null)
                    {
                        if (this.cells[ix, iy].Set == true)
                            bs.Add(49);
                        else
                            bs.Add(48);

                        if (bCut)
                            this.cells[ix, iy].Set = false;
                    }
                }
            }
            cbd.bBufferData = bs.ToArray();

            // The clipboard is emptied first, so afterwards it holds only this data under the
            // ClipboardData.Sign format.
            Clipboard.Clear();
            Clipboard.SetData(ClipboardData.Sign, cbd);
            this.DrawEverything();
        }
        #endregion
    }
}
