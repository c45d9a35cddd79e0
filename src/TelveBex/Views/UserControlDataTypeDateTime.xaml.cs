/*
 * View for a date and time setup item; the program names it only as a type, so it only loads its
 * markup.
 */
using System.Windows.Controls;

namespace TelveBex.Views
{
    public partial class UserControlDataTypeDateTime : UserControl
    {
        public UserControlDataTypeDateTime()
        {
            InitializeComponent();
        }
    }
}
