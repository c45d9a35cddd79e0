/*
 * Edits a grid of nullable-bool cells in place and redraws it. The vertical flip and the shift
 * each save an undo state, set AlreadyModified, rewrite the cells and then call DrawEverything.
 * Cells whose Set is null cannot be changed through SetDotColor and act as walls for the flood
 * fill. Pixel positions become grid coordinates by dividing x by Margin and y by Padding. The fill
 * records visited cells in FilledCells, so marks left there from an earlier fill stop those cells
 * from being reached again.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TelveBex.Views
{
	/// <summary>
	/// Interaction logic for UIEditableGrid.xaml
	/// </summary>
	public partial class UIEditableGrid : System.Windows.Controls.UserControl
	{
		public void MirrowV()
		{
			if (!IsEnabled)
				return;

			SaveUndo();
			AlreadyModified = true;

			int minX = 0, maxX = NumCellsX;
			int minY = 0, maxY = NumCellsY;

			// With an area selected, the bounds are half-open: selectionEnd is one past the last
			// row and column handled.
			if (selectionState == SelectionStates.AREA_SELECTIONED)
			{
				minX = (int)selectionStart.X;
				maxX = (int)selectionEnd.X;
				minY = (int)selectionStart.Y;
				maxY = (int)selectionEnd.Y;
			}

			for (int y = 0; y < maxY - minY; y++)
			{
				int endY = maxY - y - 1;

				// Rows are swapped in pairs from both ends, and the loop stops at the middle so no
				// pair is swapped back. For minY 0 and maxY 5 it swaps rows 0 and 4, then 1 and 3,
				// and at row 2 endY is also 2, so it breaks and the middle row stays.
				if (minY + y >= endY)
					break;

				for (int x = minX; x < maxX; x++)
				{
					// Only Set is swapped, and null values move along with on/off values.
					var temp = cells[x, minY + y].Set;
					var temp1 = cells[x, endY].Set;
					cells[x, endY].Set = temp;
					cells[x, minY + y].Set = temp1;
				}
			}

			DrawEverything();
		}


		public void MoveData(int xPos, int yPos)
		{
			if (!IsEnabled)
				return;

			// Results go into a separate array so that every read from cells still sees the
			// unshifted data.
			var arrTemp = new Nullable<bool>[NumCellsX, NumCellsY];

			SaveUndo();
			AlreadyModified = true;

			for (int y = 0; y < NumCellsY; y++)
			{
				for (int x = 0; x < NumCellsX; x++)
				{
					if (cells[x, y].Set.HasValue)
					{
						Nullable<bool> tempState = false;
						// Each cell takes the value found xPos, yPos cells away, so the content
						// moves the opposite way. With xPos 1, cell 3 gets the value of cell 4,
						// and the content shifts one cell left.
						int posX = x + xPos;
						int posY = y + yPos;
						// Sources outside the grid leave tempState false, so the cells that are
						// uncovered at the edge come out off.
						if (posX >= 0 && posX < NumCellsX && posY >= 0 && posY < NumCellsY)
						{
							if (cells[posX, posY].Set.HasValue)
								tempState = cells[posX, posY].Set;
							else
								tempState = false;
						}

						arrTemp[x, y] = tempState;
					}
				}
			}

			// set values in grid manual
			for (int y = 0; y < NumCellsY; y++)
			{
				for (int x = 0; x < NumCellsX; x++)
				{
					if (cells[x, y].Set.HasValue)
						cells[x, y].Set = arrTemp[x, y];
				}
			}

			DrawEverything();
		}

		/// <summary>
		/// return cell position in grid coordinate given a pixel position
		/// </summary>
		/// <param name="xPos"></param>
		/// <param name="yPos"></param>
		/// <returns></returns>
		public Point GetCurrentCellPos(int xPos, int yPos)
		{
			// Integer division picks the cell that contains the pixel. With Margin 10, xPos 25
			// gives cell 2, and the result is then clamped to the last valid index.
			int xPosInGrid = xPos / Margin;
			int yPosInGrid = yPos / Padding;

			if (xPosInGrid >= NumCellsX)
				xPosInGrid = NumCellsX - 1;
			else if (xPosInGrid < 0)
				xPosInGrid = 0;

			if (yPosInGrid >= NumCellsY)
				yPosInGrid = (NumCellsY - 1);
			else if (yPosInGrid < 0)
				yPosInGrid = 0;

			return new Point(xPosInGrid, yPosInGrid);
		}

		/// <summary>
		/// return nearest corner for selection given a pixel position.  This function allows traversal to grid boundry.
		/// </summary>
		/// <param name="xPos"></param>
		/// <param name="yPos"></param>
		/// <returns></returns>
		public Point GetNearestCornerForSelection(int xPos, int yPos)
		{
			int xPosInGrid = xPos / Margin;
			int yPosInGrid = yPos / Padding;

			// Rounds to the nearest grid line instead of flooring. With Margin 10, xPos 26 gives
			// 2, and the remainder of 6 is at least 5, so the result is 3.
			if (xPos % Margin >= Margin / 2)
				xPosInGrid++;

			if (yPos % Padding >= Padding / 2)
				yPosInGrid++;

			// The clamp allows NumCellsX itself, because a corner can lie on the far edge of the
			// grid.
			if (xPosInGrid > NumCellsX)
				xPosInGrid = NumCellsX;
			else if (xPosInGrid < 0)
				xPosInGrid = 0;

			if (yPosInGrid > NumCellsY)
				yPosInGrid = NumCellsY;
			else if (yPosInGrid < 0)
				yPosInGrid = 0;

			return new Point(xPosInGrid, yPosInGrid);
		}

		/// <summary>
		/// called when changing bool of a given grid point
		/// </summary>
		/// <param name="pos"></param>
		/// <param name="bValue"></param>
		/// <param name="bDraw"></param>
		public void SetDotColor(Point pos, Nullable<bool> bValue, bool bDraw)
		{
			if (pos.X < 0 || pos.X >= NumCellsX || pos.Y < 0 || pos.Y >= NumCellsY)
				return;

			// Cells with a null Set are fixed and are never changed here.
			if (!cells[(int)pos.X, (int)pos.Y].Set.HasValue)
				return;

			// A null bValue toggles the current dot instead of setting it.
			if (bValue.HasValue)
				cells[(int)pos.X, (int)pos.Y].Set = bValue;
			else
				cells[(int)pos.X, (int)pos.Y].Set = !cells[(int)pos.X, (int)pos.Y].Set.Value;

			if (bDraw)
				DrawEverything();
		}

		/// <summary>
		/// fill new position given a position.  This function is called recursively.
		/// </summary>
		/// <param name="pos"></param>
		/// <param name="bValue"></param>
		/// <param name="bState"></param>
		public void FillCellNear(Point pos, Nullable<bool> bValue, bool bState)
		{
			int x = (int)pos.X;
			int y = (int)pos.Y;

			// The dot is set without a redraw, so after the fill the caller redraws once.
			SetDotColor(pos, bValue, false);
			// mark that we have visited here
			FilledCells[x, y] = true;

			// check the left
			if (x > 0) // out of boundary
			{
				// A neighbour is marked as visited before its state is tested, so a cell that does
				// not match is tested only once.
				if (!FilledCells[x - 1, y])
				{
					// mark that we have visited the one to the left
					FilledCells[x - 1, y] = true;

					Nullable<bool> left = cells[x - 1, y].Set;
					// A null cell never equals bState, so the fill stops at null cells.
					if (left == bState)
					{
						FillCellNear(new Point(x - 1, y), bValue, bState);
					}
				}
			}

			// check the right
			if (x < (NumCellsX - 1)) // out of boundary
			{
				if (!FilledCells[x + 1, y])
				{
					// mark that we have visited the one to the right
					FilledCells[x + 1, y] = true;

					Nullable<bool> right = cells[x + 1, y].Set;
					if ((right == bState))
					{
						FillCellNear(new Point(x + 1, y), bValue, bState);
					}
				}
			}

			// check the top
			if (y > 0)
			{
				if (!FilledCells[x, y - 1])
				{
					// mark that we have visited the one to the top
					FilledCells[x, y - 1] = true;

					Nullable<bool> top = cells[x, y - 1].Set;
					if (top == bState)
					{
						FillCellNear(new Point(x, y - 1), bValue, bState);
					}
				}
			}

			// check the bottom
			if (y < (NumCellsY - 1))
			{
				if (!FilledCells[x, y + 1])
				{
					// mark that we have visited the one to the bottom
					FilledCells[x, y + 1] = true;

					Nullable<bool> bottom = cells[x, y + 1].Set;
					if ((bottom == bState))
					{
						FillCellNear(new Point(x, y + 1), bValue, bState);
					}
				}
			}

		}


	}
}
