/*
 * Lets a Thumb drag the control held in its DataContext up and down on a Canvas, keeping that
 * control inside the image. The constructor hooks DragDelta. Each delta keeps the control's left
 * position and sets its top from the current Canvas.Top plus the vertical change, clamped between
 * zero and ImageHeight.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TelveBex
{
    /// <summary>
    /// Thumb that moves the control being dragged vertically, keeping it inside the image
    /// </summary>
    public class MoveVThumb : Thumb
    {
        public static readonly DependencyProperty ImageWidthProperty;
        public static readonly DependencyProperty ImageHeightProperty;

        public int ImageWidth
        {
            get { return (int)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        public int ImageHeight
        {
            get { return (int)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        public MoveVThumb()
        {
            this.DragDelta += new DragDeltaEventHandler(this.OnDragDelta);
        }

        private void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            // The dragged element comes from DataContext, not from the sender; if DataContext is
            // not a Control, the drag does nothing.
            Control control = this.DataContext as Control;

            if (control != null)
            {
                double original_Left = Canvas.GetLeft(control);
                double original_Top = Canvas.GetTop(control);

                // Left is written back unchanged, so any horizontal movement of the mouse is
                // ignored.
                Canvas.SetLeft(control, original_Left);

                // Example: a top of 10 with a change of -25 gives -15, so the top is pinned at 0.
                if (original_Top + e.VerticalChange < 0)
                {
                    Canvas.SetTop(control, 0);
                }
                else if (original_Top + e.VerticalChange + control.ActualHeight > this.ImageHeight)
                {
                    // Example: with ImageHeight 400 and a control height of 50, a top of 370 plus
                    // a change of 40 would overflow, so the top becomes 400 - 50 = 350, flush with
                    // the bottom edge.
                    Canvas.SetTop(control, this.ImageHeight - control.ActualHeight);
                }
                else
                {
                    Canvas.SetTop(control, original_Top + e.VerticalChange);
                }
            }
        }

        /// <summary>
        /// Runs once before any instance is made, so both dependency properties are registered
        /// before the getters and setters use them.
        /// </summary>
        static MoveVThumb()
        {
            ImageWidthProperty = DependencyProperty.Register("ImageWidth", typeof(int), typeof(MoveVThumb), new UIPropertyMetadata(0));
            ImageHeightProperty = DependencyProperty.Register("ImageHeight", typeof(int), typeof(MoveVThumb), new UIPropertyMetadata(0));
        }
    }
}
