/*
 * Code-behind for the custom logo page; it only loads its markup and holds no state.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelveBex.Views
{
    /// <summary>
    /// Interaction logic for UiCustomLogo.xaml
    /// </summary>
    public partial class UiCustomLogo : UserControl
    {
        public UiCustomLogo()
        {
            InitializeComponent();
        }
    }
}
