/*
 * Panel inside an icon view that takes the view as the source of its bindings, so its shapes can
 * bind to the view's MainColor.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelveBex.Views
{
    public class SysTaskbar : Grid
    {
        public void SetViews(FrameworkElement view)
        {
            DataContext = view;
        }
    }
}
