/*
 * Logo control with no behaviour beyond loading its markup, an empty grid.
 */
using System.Windows.Controls;
using System.Windows;
using TelveBex.Tools;

namespace TelveBex.Views
{
    /// <summary>
    /// UiBramezaLogo.xaml 的交互逻辑
    /// </summary>
    public partial class UiBramezaLogo : UserControl
    {
        public UiBramezaLogo()
        {
            InitializeComponent();
        }
    }
}
