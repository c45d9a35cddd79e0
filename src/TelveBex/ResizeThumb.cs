/*
 * Resizes the Control held in the thumb's DataContext as the thumb is dragged, with the thumb's
 * own alignment picking the edges that move. The constructor hooks DragDelta, and each delta is
 * clamped so the box keeps its MinHeight and MinWidth, its Canvas.Top and Canvas.Left stay at or
 * above zero, and its bottom and right edges stay within ImageHeight and ImageWidth.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System;

namespace TelveBex
{
    public class ResizeThumb : Thumb
    {
        /// <summary>
        /// Bounds the right edge: Canvas.Left plus Width may not exceed this value.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register("ImageWidth", typeof(int), typeof(ResizeThumb), new UIPropertyMetadata(0));
        public int ImageWidth
        {
            get
            {
                return (int)GetValue(ImageWidthProperty);
            }
            set
            {
                SetValue(ImageWidthProperty, value);
            }
        }
        /// <summary>
        /// Bounds the bottom edge: Canvas.Top plus Height may not exceed this value.
        /// </summary>
        public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register("ImageHeight", typeof(int), typeof(ResizeThumb), new UIPropertyMetadata(0));
        public int ImageHeight
        {
            get
            {
                return (int)GetValue(ImageHeightProperty);
            }
            set
            {
                SetValue(ImageHeightProperty, value);
            }
        }
        public ResizeThumb()
        {
            this.DragDelta += new DragDeltaEventHandler(this.ResizeThumb_DragDelta);
        }

        private void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The box must sit on a Canvas with explicit Height, Width, Top and Left, since the
            // edge checks and the size changes read those values.
            Control dragThumb = this.DataContext as Control;
            double deltaVertical, deltaHorizontal;

            if (dragThumb != null)
            {
                switch (this.VerticalAlignment)
                {
                    case VerticalAlignment.Bottom:
                        // The delta is how much the box shrinks. With ActualHeight 80 and
                        // MinHeight 40, dragging up by 50 gives Min(50, 40) = 40, so the box stops
                        // at MinHeight, while dragging down by 10 gives -10 and the box grows by
                        // 10.
                        deltaVertical = Math.Min(-e.VerticalChange, dragThumb.ActualHeight - dragThumb.MinHeight);
                        // Growth past ImageHeight drops the whole step instead of clamping it, so
                        // a fast drag can stop short of the image edge.
                        if (Canvas.GetTop(dragThumb) + dragThumb.Height - deltaVertical > ImageHeight)
                        {
                            deltaVertical = 0;
                        }
                        dragThumb.Height -= deltaVertical;
                        break;
                    case VerticalAlignment.Top:
                        deltaVertical = Math.Min(e.VerticalChange, dragThumb.ActualHeight - dragThumb.MinHeight);
                        // With Top 10, dragging up by 30 would reach -20, so the delta becomes
                        // -10, Top ends at 0 and Height grows by 10.
                        if (Canvas.GetTop(dragThumb) + deltaVertical < 0)
                        {
                            deltaVertical = -Canvas.GetTop(dragThumb);
                        }
                        Canvas.SetTop(dragThumb, Canvas.GetTop(dragThumb) + deltaVertical);
                        // Height changes by the opposite of the Top change, so the bottom edge
                        // stays put.
                        dragThumb.Height -= deltaVertical;
                        break;
                    default:
                        break;
                }
                switch (this.HorizontalAlignment)
                {
                    case HorizontalAlignment.Left:
                        // Same as the top edge: Left is clamped at 0 and Width absorbs the change,
                        // so the right edge stays fixed.
                        deltaHorizontal = Math.Min(e.HorizontalChange, dragThumb.ActualWidth - dragThumb.MinWidth);
                        if (Canvas.GetLeft(dragThumb) + deltaHorizontal < 0)
                        {
                            deltaHorizontal = -Canvas.GetLeft(dragThumb);
                        }
                        Canvas.SetLeft(dragThumb, Canvas.GetLeft(dragThumb) + deltaHorizontal);
                        dragThumb.Width -= deltaHorizontal;
                        break;
                    case HorizontalAlignment.Center:
                        break;
                    case HorizontalAlignment.Right:
                        deltaHorizontal = Math.Min(-e.HorizontalChange, dragThumb.ActualWidth - dragThumb.MinWidth);
                        // As with the bottom edge, growth past ImageWidth drops the whole step.
                        if (Canvas.GetLeft(dragThumb) + dragThumb.Width - deltaHorizontal > ImageWidth)
                        {
                            deltaHorizontal = 0;
                        }
                        dragThumb.Width -= deltaHorizontal;
                        break;
                    default:
                        break;
                }
            }

            // Marking the event handled stops DragDelta from bubbling to parent elements, even
            // when the DataContext is not a Control.
            e.Handled = true;
        }
    }
}
