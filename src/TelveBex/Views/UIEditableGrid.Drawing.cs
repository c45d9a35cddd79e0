/*
 * Renders the editing grid onto DrawCanvas in two layers. The cell rectangles for the drawable and
 * non-drawable columns are created once and cached in cellRectangles and rectanglesNotDrawable.
 * Later calls only give them new fill and stroke brushes, and anchorIndex records where they end
 * among the canvas children. Everything after that index is thrown away and rebuilt on every call:
 * the tool cursor, the selection frame, the baseline, the disabled dimming and the border. So
 * DrawEverything can be called again after any change to tool, selection, cursor or cell state.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace TelveBex.Views
{
    public partial class UIEditableGrid : UserControl
    {
        
        
        /// <summary>
        /// Cells are handled first and overlays after, because canvas children added later are
        /// drawn on top of earlier ones.
        /// </summary>
        public void DrawEverything()
        {
              // remove what was drawn over the cells last time
              if (cellRectangles != null)
              {
                  int count = DrawCanvas.Children.Count;
                  // Only the overlays from the previous call sit at or after anchorIndex, so
                  // removing that range keeps the cached cell rectangles in place. Example: 300
                  // cell rectangles plus 3 overlays give count 303 and anchorIndex 300, so three
                  // children are removed.
                  DrawCanvas.Children.RemoveRange(anchorIndex, count - anchorIndex);
              }
              else
                  DrawCanvas.Children.Clear();

              for (int y = 0; y < NumCellsY; y ++)
              {
                 // drawable cells
                 for (int x = 0; x < NumCellsX; x ++)
                 {
                     // set starts as the cell's own state and may be replaced below by the moved
                     // selection's content.
                     Cell cell = cells[x, y];
                     bool? set = cell.Set;

                     // a selection being moved shows its own content
                     if (selectionState == SelectionStates.MOVE_SELECTION
                         && x >= cellPosition.X && x < cellPosition.X + gridSize.Width
                         && y >= cellPosition.Y && y < cellPosition.Y + gridSize.Height)
                     {
                         // The buffer is indexed relative to the block's top-left corner. Example:
                         // cellPosition (3,2) and gridSize 4 by 2 cover x 3..6 and y 2..3, so cell
                         // (5,3) reads cellBuffer[2,1].
                         bool? moved = cellBuffer[x - (int)cellPosition.X, y - (int)cellPosition.Y];
                         // A null buffer entry leaves set unchanged, so the underlying cell shows
                         // through the unset parts of the moved block.
                         if (moved == true)
                             set = true;
                         else if (moved == false)
                             set = false;
                     }

                     // A rectangle is created and added only the first time its cell is drawn.
                     // This is why the cells all end up before anchorIndex and survive the removal
                     // at the top.
                     if (cellRectangles[x, y] == null)
                     {
                         Rectangle rectangle = new Rectangle();
                         // Each rectangle is placed by a Margin offset from the canvas's top-left
                         // corner, taken from the cell's own position and size.
                         rectangle.Margin = new Thickness(cell.Pos.X, cell.Pos.Y, 0, 0);
                         rectangle.HorizontalAlignment = HorizontalAlignment.Left;
                         rectangle.VerticalAlignment = VerticalAlignment.Top;
                         rectangle.Height = cell.Size.Height;
                         rectangle.Width = cell.Size.Width;
                         rectangle.StrokeThickness = 1;
                         cellRectangles[x, y] = rectangle;
                         // add the shape to the panel
                         DrawCanvas.Children.Add(rectangle);
                     }

                     // Undefined (null) cells use cellBrush, set cells use FillBrush2 and unset
                     // cells use FillBrush. The colour is reapplied on every call because cell
                     // states change between draws.
                     if (!set.HasValue)
                         cellRectangles[x, y].Fill = cellBrush;
                     else if (set == true)
                         cellRectangles[x, y].Fill = FillBrush2;
                     else
                         cellRectangles[x, y].Fill = FillBrush;
                     cellRectangles[x, y].Stroke = AreaBrush;
                 }

                 // cells that can not be drawn
                 for (int x = NumCellsX; x < NumCellsX + NumCellsXNotDrawable; x ++)
                 {
                     // Display column x maps to column x - NumCellsX of cellsNotDrawable. Example:
                     // with NumCellsX 10, x 12 reads column 2. These columns never show
                     // moved-selection content.
                     Cell cell = cellsNotDrawable[x - NumCellsX, y];
                     bool? set = cell.Set;

                     if (rectanglesNotDrawable[x - NumCellsX, y] == null)
                     {
                         Rectangle rectangle = new Rectangle();
                         rectangle.Margin = new Thickness(cell.Pos.X, cell.Pos.Y, 0, 0);
                         rectangle.HorizontalAlignment = HorizontalAlignment.Left;
                         rectangle.VerticalAlignment = VerticalAlignment.Top;
                         rectangle.Height = cell.Size.Height;
                         rectangle.Width = cell.Size.Width;
                         rectangle.StrokeThickness = 1;
                         rectanglesNotDrawable[x - NumCellsX, y] = rectangle;
                         // add the shape to the panel
                         DrawCanvas.Children.Add(rectangle);
                     }

                     // Same colour mapping as the drawable cells, so undefined, set and unset look
                     // alike in both regions.
                     if (!set.HasValue)
                         rectanglesNotDrawable[x - NumCellsX, y].Fill = cellBrush;
                     else if (set == true)
                         rectanglesNotDrawable[x - NumCellsX, y].Fill = FillBrush2;
                     else
                         rectanglesNotDrawable[x - NumCellsX, y].Fill = FillBrush;
                     rectanglesNotDrawable[x - NumCellsX, y].Stroke = AreaBrush;
                 }
              }

              // everything after this index is redrawn each time
              anchorIndex = DrawCanvas.Children.Count;

              // Cursors, selection frames and the baseline appear only while the control is
              // enabled. A disabled control gets the dimming layer instead.
              if (IsEnabled)
              {
                  // paint cursor
                  if (CurrentTool == DrawTypes.PAINT)
                  {
                      // A coordinate of -1 marks that there is no current cell, and then no cursor
                      // is drawn.
                      if (CurrentCell.X != -1 && CurrentCell.Y != -1)
                      {
                          Rectangle paintCursor = new Rectangle();
                          paintCursor.HorizontalAlignment = HorizontalAlignment.Left;
                          paintCursor.VerticalAlignment = VerticalAlignment.Top;
                          // Cell coordinates become canvas units by multiplying by Margin
                          // horizontally and by Padding vertically. The cursor covers GridSize
                          // cells, so it shows the whole footprint one stroke affects.
                          paintCursor.Margin = new Thickness(CurrentCell.X * Margin, CurrentCell.Y * Padding, 0, 0);
                          paintCursor.Width = GridSize.Width * Margin;
                          paintCursor.Height = GridSize.Height * Padding;
                          paintCursor.Opacity = 0.7;
                          paintCursor.Fill = Brushes.Transparent;
                          paintCursor.Stroke = FillBrush2;
                          paintCursor.StrokeThickness = 3;
                          DrawCanvas.Children.Add(paintCursor);
                      }
                  }

                  // erase cursor
                  if (CurrentTool == DrawTypes.ERASE)
                  {
                      // The erase cursor is built exactly like the paint cursor, so the two tools
                      // look the same on the grid.
                      if (CurrentCell.X != -1 && CurrentCell.Y != -1)
                      {
                          Rectangle eraseCursor = new Rectangle();
                          eraseCursor.HorizontalAlignment = HorizontalAlignment.Left;
                          eraseCursor.VerticalAlignment = VerticalAlignment.Top;
                          eraseCursor.Margin = new Thickness(CurrentCell.X * Margin, CurrentCell.Y * Padding, 0, 0);
                          eraseCursor.Width = GridSize.Width * Margin;
                          eraseCursor.Height = GridSize.Height * Padding;
                          eraseCursor.Opacity = 0.7;
                          eraseCursor.Fill = Brushes.Transparent;
                          eraseCursor.Stroke = FillBrush2;
                          eraseCursor.StrokeThickness = 3;
                          DrawCanvas.Children.Add(eraseCursor);
                      }
                  }

                  if (selectionState == SelectionStates.SELECTION_IN_PROGRESS)
                  {
                      // StrokeDashArray values are multiples of StrokeThickness. With thickness 4,
                      // the pattern 2,2 gives 8-unit dashes and 8-unit gaps.
                      DoubleCollection strokeDash = new DoubleCollection();
                      strokeDash.Add(2);
                      strokeDash.Add(2);

                      Rectangle selectingArea = new Rectangle();
                      selectingArea.HorizontalAlignment = HorizontalAlignment.Left;
                      selectingArea.VerticalAlignment = VerticalAlignment.Top;
                      // Min and Abs let the drag go in any direction. Example: start (5,2) and end
                      // (2,4) give left 2*Margin, top 2*Padding, width 3*Margin and height
                      // 2*Padding.
                      selectingArea.Margin = new Thickness(Math.Min(selectionStart.X, selectionEnd.X) * Margin, Math.Min(selectionStart.Y, selectionEnd.Y) * Padding, 0, 0);
                      selectingArea.Width = Math.Abs(selectionEnd.X - selectionStart.X) * Margin;
                      selectingArea.Height = Math.Abs(selectionEnd.Y - selectionStart.Y) * Padding;
                      selectingArea.Opacity = 0.6;
                      selectingArea.Fill = selectionBrush;
                      selectingArea.StrokeDashArray = strokeDash;
                      selectingArea.StrokeDashCap = PenLineCap.Round;
                      selectingArea.Stroke = FillBrush2;
                      selectingArea.StrokeThickness = 4;
                      DrawCanvas.Children.Add(selectingArea);
                  }
                  else if (selectionState == SelectionStates.AREA_SELECTIONED)
                  {
                      // A finished selection uses the same corner arithmetic but has no dashed
                      // stroke and a higher opacity, which tells it apart from a drag still in
                      // progress.
                      Rectangle selectionedArea = new Rectangle();
                      selectionedArea.HorizontalAlignment = HorizontalAlignment.Left;
                      selectionedArea.VerticalAlignment = VerticalAlignment.Top;
                      selectionedArea.Margin = new Thickness(Math.Min(selectionStart.X, selectionEnd.X) * Margin, Math.Min(selectionStart.Y, selectionEnd.Y) * Padding, 0, 0);
                      selectionedArea.Width = Math.Abs(selectionEnd.X - selectionStart.X) * Margin;
                      selectionedArea.Height = Math.Abs(selectionEnd.Y - selectionStart.Y) * Padding;
                      selectionedArea.Opacity = 0.8;
                      selectionedArea.Fill = selectionBrush;
                      DrawCanvas.Children.Add(selectionedArea);
                  }
                  else if (selectionState == SelectionStates.MOVE_SELECTION)
                  {
                      DoubleCollection strokeDash = new DoubleCollection();
                      strokeDash.Add(2);
                      strokeDash.Add(2);

                      Rectangle movingArea = new Rectangle();
                      movingArea.HorizontalAlignment = HorizontalAlignment.Left;
                      movingArea.VerticalAlignment = VerticalAlignment.Top;
                      // The frame uses the same cellPosition and gridSize that the cell loop used
                      // to substitute cellBuffer content, so it lines up exactly with the moved
                      // cells.
                      movingArea.Margin = new Thickness(cellPosition.X * Margin, cellPosition.Y * Padding, 0, 0);
                      movingArea.Width = gridSize.Width * Margin;
                      movingArea.Height = gridSize.Height * Padding;
                      movingArea.Opacity = 0.6;
                      movingArea.Fill = selectionBrush;
                      movingArea.StrokeDashArray = strokeDash;
                      movingArea.StrokeDashCap = PenLineCap.Round;
                      movingArea.Stroke = FillBrush2;
                      movingArea.StrokeThickness = 4;
                      DrawCanvas.Children.Add(movingArea);
                  }

                  // Baseline
                  if (Baseline != 0)
                  {
                      Line baseline = new Line();
                      baseline.X1 = 0;
                      baseline.X2 = Spacing;

                      // The baseline is counted upward from the bottom row. Example: NumCellsY 24
                      // and Baseline 4 put the line at 20*Padding. It runs from x 0 to Spacing.
                      baseline.Y1 = baseline.Y2 = (NumCellsY - Baseline) * Padding;
                      baseline.Opacity = 0.4;
                      baseline.StrokeDashCap = PenLineCap.Round;
                      baseline.Stroke = backgroundBrush;
                      baseline.StrokeThickness = 4;
                      DrawCanvas.Children.Add(baseline);
                  }
              }
              else
              {
                  // blank around
                  Rectangle blank = new Rectangle();
                  // A semi-transparent AreaBrush layer covers the whole control, dimming the cells
                  // while showing no cursor or selection.
                  blank.Fill = AreaBrush;
                  blank.Stroke = AreaBrush;
                  blank.StrokeThickness = 0;
                  blank.Margin = new Thickness(0, 0, 0, 0);
                  blank.HorizontalAlignment = HorizontalAlignment.Left;
                  blank.VerticalAlignment = VerticalAlignment.Top;
                  blank.Opacity = 0.6;
                  // The control's actual size is truncated to whole units before it is used as the
                  // layer size.
                  blank.Height = (int)ActualHeight;
                  blank.Width = (int)ActualWidth;
                  DrawCanvas.Children.Add(blank);
              }

              // border
              Rectangle border = new Rectangle();
              // The border is added after every other overlay, so it always sits on top. It is
              // drawn in both the enabled and disabled states with size Spacing by Indent.
              border.HorizontalAlignment = HorizontalAlignment.Left;
              border.VerticalAlignment = VerticalAlignment.Top;
              border.Margin = new Thickness(0, 0, 0, 0);
              border.Width = Spacing;
              border.Height = Indent;
              border.Opacity = 1;
              border.Fill = Brushes.Transparent;
              border.Stroke = FillBrush2;
              border.StrokeThickness = 4;
              DrawCanvas.Children.Add(border);
        }
    }
}
