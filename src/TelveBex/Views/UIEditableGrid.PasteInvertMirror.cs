/*
 * Edits the dot grid in place for paste, invert and mirror commands. Paste reads a pattern from
 * clipboard text that begins with a decoded marker, or from the program's own clipboard object. It
 * turns each cell code into a null, true or false value and loads it into cellBuffer as a
 * selection in move mode at cell 0,0. InvertData and MirrowH act on the half-open rectangle from
 * selectionStart to selectionEnd when an area is selected, or else on the whole NumCellsX by
 * NumCellsY grid. Every command returns early while the control is disabled, and otherwise saves
 * an undo step and marks the grid modified before changing anything.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TelveBex.Tools;
using TelveBex.Models.ToolsItems;

namespace TelveBex.Views
{
    /// <summary>
    /// Interaction logic for UIEditableGrid.xaml
    /// </summary>
    public partial class UIEditableGrid : UserControl
    {
        /// <summary>
        /// Tries the text format first and then the custom clipboard format, each in its own try
        /// block, so a failure in one still lets the other run.
        /// </summary>
        public void Paste()
        {
            if (this.IsEnabled == false)
            {
                return;
            }
            // The undo step is saved and the grid marked modified before the clipboard is read, so
            // this happens even when neither format is present.
            SaveUndo();
            AlreadyModified = true;
            try
            {
                // Any exception in this block, such as a missing tag or non-numeric size, is
                // swallowed and control moves on to the second format.
                string clipText = System.Windows.Clipboard.GetText();

                if (clipText.StartsWith(ConsoleManager.DecodeTextWide(689607677, 5, 0L)))
                {
                    string widthTag = SetDateTimeTag.DecodeNameString(6, 782118848, null, typeof(PrinterUpgrade.BufferHolder));
                    string heightTag = PrinterUpgrade.UiHelpers.DecodeString(null, 2, 1108681582);
                    string dataTag = SetDateTimeTag.DecodeString(null, 6, 40857903, null);

                    // Each number is read between its tag and the next decoded terminator found
                    // after it; if a tag is absent, IndexOf gives -1, and start becomes the tag
                    // length minus one.
                    int start = clipText.IndexOf(widthTag, 0) + widthTag.Length;
                    int end = clipText.IndexOf(SetDateTimeTag.DecodeNameString(3, 782118860, null, typeof(ListBoxFontsItem)), start);
                    int width = Convert.ToInt32(clipText.Substring(start, end - start));

                    start = clipText.IndexOf(heightTag, 0) + heightTag.Length;
                    end = clipText.IndexOf(SetDateTimeTag.DecodeNameString(1, 782118862, null, typeof(IconManager)), start);
                    int height = Convert.ToInt32(clipText.Substring(start, end - start));

                    start = clipText.IndexOf(dataTag, 0) + dataTag.Length;
                    // Everything after the data tag is cell codes, one character per cell, read
                    // row by row.
                    string data = clipText.Substring(start);

                    Nullable<bool>[,] maskCells = new Nullable<bool>[width, height];

                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            // Row-major index, so with width 4 the cell at x=1, y=2 is character
                            // 9.
                            int pos = (y * width) + x;

                            // 'N' becomes null, '1' becomes true, and any other character becomes
                            // false.
                            if (data[pos] == 'N')
                            {
                                maskCells[x, y] = null;
                            }
                            else
                            {
                                if (data[pos] == '1')
                                {
                                    maskCells[x, y] = true;
                                }
                                else
                                {
                                    maskCells[x, y] = false;
                                }
                            }
                        }
                    }

                    // switch to moving mode
                    SelectDrawTypeDelegateCallback(DrawTypes.SELECTION);

                    // cell start co-ordinates (we always start pasing 0-0)
                    dragStartPoint = null;

                    // Both the move origin and the cell position start at 0,0, so the pasted block
                    // first appears at the top left.
                    moveOrigin = new Point(0, 0);
                    cellPosition = new Point(0, 0);

                    // The grid size takes the pasted dimensions, and cellBuffer is sized from
                    // them, so the buffer holds exactly the pasted pattern.
                    gridSize.Width = width;
                    gridSize.Height = height;

                    cellBuffer = new Nullable<bool>[(int)gridSize.Width, (int)gridSize.Height];

                    for (int y = 0; y < gridSize.Height; y++)
                    {
                        for (int x = 0; x < gridSize.Width; x++)
                        {
                            cellBuffer[x, y] = maskCells[x, y];
                        }
                    }
                    // Leaving the selection in move mode lets the user drag the pasted block
                    // before it is placed.
                    selectionState = SelectionStates.MOVE_SELECTION;
                    DrawEverything();
                }
            }
            catch (Exception)
            {
            }

            try
            {
                // ClipboardData.Sign names the custom clipboard format; this path runs only when
                // data of that format is present.
                if (System.Windows.Clipboard.ContainsData(ClipboardData.Sign))
                {
                    ClipboardData cbData = (ClipboardData)System.Windows.Clipboard.GetData(ClipboardData.Sign);
                    int width = cbData.Width;
                    int height = cbData.Height;

                    Nullable<bool>[,] maskCells = new Nullable<bool>[width, height];


                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            int pos = (y * width) + x;

                            // bBufferData uses the same row-major layout and the same 'N', '1' and
                            // other byte codes as the text format.
                            if (cbData.bBufferData[pos] == (byte)'N')
                            {
                                maskCells[x, y] = null;
                            }
                            else
                            {
                                if (cbData.bBufferData[pos] == (byte)'1')
                                {
                                    maskCells[x, y] = true;
                                }
                                else
                                {
                                    maskCells[x, y] = false;
                                }

                            }
                        }
                    }


                    // switch to moving mode
                    SelectDrawTypeDelegateCallback(DrawTypes.SELECTION);

                    // cell start co-ordinates (we always start pasing 0-0)
                    dragStartPoint = null;

                    moveOrigin = new Point(0, 0);
                    cellPosition = new Point(0, 0);


                    gridSize.Width = width;
                    gridSize.Height = height;

                    cellBuffer = new Nullable<bool>[(int)gridSize.Width, (int)gridSize.Height];

                    // Here the outer variable runs over columns and the inner over rows, with the
                    // array indexed [column, row], so every cell is still copied.
                    for (int y = 0; y < gridSize.Width; y++)
                    {
                        for (int x = 0; x < gridSize.Height; x++)
                        {
                            cellBuffer[y, x] = maskCells[y, x];
                        }
                    }
                    selectionState = SelectionStates.MOVE_SELECTION;
                    DrawEverything();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Invert the bits in the currently selected cells
        /// </summary>
        public void InvertData()
        {
            int start_x;
            int start_y;

            if (this.IsEnabled == false)
            {
                return;
            }

            SaveUndo();
            AlreadyModified = true;

            // The selection is half-open: columns run from selectionStart.X up to but not
            // including selectionEnd.X, and rows likewise.
            if (selectionState == SelectionStates.AREA_SELECTIONED)
            {
                start_x = (int)selectionStart.X;
                start_y = (int)selectionStart.Y;

                for (int y = start_y; y < (int)selectionEnd.Y; y++)
                {
                    for (int x = start_x; x < (int)selectionEnd.X; x++)
                    {
                        // Null cells have no dot to flip and are left as they are, while true and
                        // false swap.
                        if (cells[x, y].Set != null)
                        {
                            cells[x, y].Set = !cells[x, y].Set;
                        }
                    }
                }
            }
            else
            {
                // With no area selected, every cell of the grid is inverted.
                for (int y = 0; y < NumCellsY; y++)
                {
                    for (int x = 0; x < NumCellsX; x++)
                    {
                        if (cells[x, y].Set != null)
                        {
                            cells[x, y].Set = !cells[x, y].Set;
                        }
                    }
                }
            }
            DrawEverything();
        }
       

        /// <summary>
        /// Create a mirror image of the bitmap
        /// </summary>
        public void MirrowH()
        {
            int start_x;
            int start_y;
            int endpoint;
            Nullable<bool> tempbit, tempbit2;

            if (this.IsEnabled == false)
            {
                return;
            }

            SaveUndo();
            AlreadyModified = true;

            if (selectionState == SelectionStates.AREA_SELECTIONED)
            {
                start_x = (int)selectionStart.X;
                start_y = (int)selectionStart.Y;

                for (int y = start_y; y < (int)selectionEnd.Y; y++)
                {
                    for (int x = start_x; x < selectionEnd.X; x++)
                    {
                        // endpoint is the mirror partner of x within the selection; with start 2
                        // and end 7, x=2 pairs with 6 and x=3 with 5.
                        endpoint = (int)selectionEnd.X - (x - start_x + 1);
                        // At x=4, endpoint is also 4, so the loop stops and the middle column
                        // stays put, which keeps each pair from being swapped back.
                        if (x >= endpoint)
                        {
                            break;
                        }
                        // The whole nullable value is swapped, so null cells move with the mirror
                        // as well.
                        tempbit = cells[x, y].Set;
                        tempbit2 = cells[endpoint, y].Set;
                        cells[endpoint, y].Set = tempbit;
                        cells[x, y].Set = tempbit2;
                    }
                }
            }
            else
            {
                for (int y = 0; y < NumCellsY; y++)
                {
                    // Only the left half is walked; with 5 columns, 0 swaps with 4 and 1 with 3,
                    // and column 2 is not touched.
                    for (int x = 0; x < NumCellsX / 2; x++)
                    {
                        tempbit = cells[x, y].Set;
                        tempbit2 = cells[NumCellsX - (x + 1), y].Set;
                        cells[NumCellsX - (x + 1), y].Set = tempbit;
                        cells[x, y].Set = tempbit2;
                    }
                }
            }
            // Redraws once after all swaps, so the grid is shown only in its final state.
            DrawEverything();
        }
    }
}
