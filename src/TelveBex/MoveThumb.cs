/*
 * Provides a drag handle that moves the control set as its DataContext across a Canvas and keeps
 * that control inside an ImageWidth by ImageHeight area. Each drag step adds the reported offset
 * to the control's Canvas position and then clamps each axis on its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
namespace TelveBex
{
    /// <summary>
    /// Custom thumb which moves an adorner.
    /// </summary>
    public class MoveThumb : Thumb
    {
        /// <summary>
        /// Runs before any instance is created, so both properties are registered before the
        /// wrappers below use them.
        /// </summary>
        static MoveThumb()
        {
            ImageWidthProperty = DependencyProperty.Register("ImageWidth", typeof(int), typeof(MoveThumb), new UIPropertyMetadata(0));
            ImageHeightProperty = DependencyProperty.Register("ImageHeight", typeof(int), typeof(MoveThumb), new UIPropertyMetadata(0));
        }

        /// <summary>
        /// Image width. Dependancy property.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty;

        /// <summary>
        /// Image height. Dependancy property.
        /// </summary>
        public static readonly DependencyProperty ImageHeightProperty;

        /// <summary>
        /// The right-hand limit for the control's right edge, in the same units as Canvas
        /// coordinates.
        /// </summary>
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

        /// <summary>
        /// Intitialises a new instance of MoveThumb.
        /// </summary>
        public MoveThumb()
        {
            // Wires the handler here, so every instance clamps its moves without any XAML setup.
            DragDelta += new DragDeltaEventHandler(Move_DragDelta);
        }

        /// <summary>
        /// Method which moves the assocated adorner.
        /// </summary>
        /// <param name="sender">Sender object of event.</param>
        /// <param name="e">Event arguments.</param>
        private void Move_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The thumb moves its DataContext, not itself; a DataContext that is not a Control
            // makes the drag do nothing.
            Control control = this.DataContext as Control;

            if (control != null)
            {
                double left = Canvas.GetLeft(control);
                double top = Canvas.GetTop(control);

                // Example: with ImageWidth 200, Width 50, left 170 and a change of +20, 240
                // exceeds 200, so left becomes 150.
                if (left + e.HorizontalChange < 0.0)
                {
                    Canvas.SetLeft(control, 0.0);
                }
                else if (left + e.HorizontalChange + control.Width > ImageWidth)
                {
                    Canvas.SetLeft(control, ImageWidth - control.Width);
                }
                else
                {
                    Canvas.SetLeft(control, left + e.HorizontalChange);
                }

                // The vertical axis is clamped apart from the horizontal one, so a diagonal drag
                // against an edge still slides along it.
                if (top + e.VerticalChange < 0.0)
                {
                    Canvas.SetTop(control, 0.0);
                }
                else if (top + e.VerticalChange + control.Height > ImageHeight)
                {
                    Canvas.SetTop(control, ImageHeight - control.Height);
                }
                else
                {
                    Canvas.SetTop(control, top + e.VerticalChange);
                }
            }
        }


    }
}
