/*
 * Shows one MainWindowFunction as a button. Assigning Function shows the first description row and
 * makes the button visible. A null function or one of type None clears the text and collapses the
 * button.
 */
using System.Windows;
using System.Windows.Controls;
using TelveBex.Models;

namespace TelveBex.Views
{
    /// <summary>
    /// Interaction logic for SetupItemButton.xaml
    /// </summary>
    public partial class  SetupItemButton : Button
    {
        #region Variables
        private MainWindowFunction m_Function;

        public MainWindowFunction Function
        {
            get { return m_Function; }
            set 
            { 
                m_Function = value;
                // Functions of type None and null both collapse the button, since only setup
                // functions are shown.
                if (value != null && value.Type != MainWindowFunctionType.None)
                {
                    TextBlock_Description.Text = value.DescriptionRow1;
                    this.Visibility = Visibility.Visible;
                }
                else
                {
                    TextBlock_Description.Text = string.Empty;
                    this.Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion

        public SetupItemButton()
        {
            this.InitializeComponent();

            // Function is still null here, so DataContext starts as null. Assigning Function later
            // changes the text and visibility but not DataContext.
            this.DataContext = Function;
        }
    }
}
