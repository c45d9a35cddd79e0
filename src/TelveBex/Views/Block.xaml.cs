/*
 * Code-behind for a user control whose only behavior is loading its XAML-defined content.
 */
using System.Windows.Controls;
using System.CodeDom.Compiler;

namespace TelveBex.Views
{
    /// <summary>
    /// Interaktionslogik für Block.xaml
    /// </summary>
    public partial class Block : UserControl
    {
        public Block()
        {
            this.InitializeComponent();
        }
    }
}
