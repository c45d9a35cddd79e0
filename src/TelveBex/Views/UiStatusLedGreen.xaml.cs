/*
 * Shows one of two stacked shapes as an on/off light; the constructor loads them, then sets the
 * off state, and SetStatus switches which one is visible.
 */
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;

namespace TelveBex.Views
{
    /// <summary>
    /// UiStatusLedGreen.xaml 的交互逻辑
    /// </summary>
    public partial class UiStatusLedGreen : UserControl
    {
        public UiStatusLedGreen()
        {
            // Must run before SetStatus, because LedOn and LedOff are null until the markup loads.
            InitializeComponent();

            DataContext = this;

            //设置初始状态
            SetStatus(false);
        }

        public void SetStatus(bool bSet)
        {
            if (true == bSet)
            {
                LedOn.Visibility = Visibility.Visible;
                // Hidden, unlike Collapsed, keeps each shape's layout space, so the control's size
                // does not change when it switches.
                LedOff.Visibility = Visibility.Hidden;
            }

            if (false == bSet)
            {
                LedOn.Visibility = Visibility.Hidden;
                LedOff.Visibility = Visibility.Visible;
            }
        }
    }
}
