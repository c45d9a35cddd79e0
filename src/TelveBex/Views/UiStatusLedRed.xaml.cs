/*
 * Shows a red status lamp as two overlaid indicators, exactly one visible at a time, starting in
 * the off state. The control is its own data context, so XAML bindings resolve against its
 * members.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelveBex.Views
{
    /// <summary>
    /// UiStatusLedRed.xaml 的互動邏輯
    /// </summary>
    public partial class UiStatusLedRed : UserControl
    {
        /*============================================================================*/
        public UiStatusLedRed()
        {
            this.InitializeComponent();
            this.DataContext = this;
            this.SetStatus(false);
        }

        /*============================================================================*/
        public void SetStatus(bool bSet)
        {
            // Hidden rather than Collapsed keeps both indicators' layout space, so toggling the
            // lamp never shifts surrounding elements.
            if (bSet == true)
            {
                this.OnIndicator.Visibility = Visibility.Visible;
                this.OffIndicator.Visibility = Visibility.Hidden;
            }
            else
            {
                this.OnIndicator.Visibility = Visibility.Hidden;
                this.OffIndicator.Visibility = Visibility.Visible;
            }
        }
    }
}
