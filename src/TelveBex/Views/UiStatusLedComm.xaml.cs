/*
 * Shows exactly one of three lamp elements according to a nullable bool, and the constructor
 * starts the control in the standby state.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelveBex.Views
{
    /// <summary>
    /// Interaction logic for UiStatusLedComm.xaml
    /// </summary>
    public partial class UiStatusLedComm : UserControl
    {
        public UiStatusLedComm()
        {
            InitializeComponent();
            DataContext = this;
            // This call must come after InitializeComponent, because the named lamp fields are
            // only assigned there.
            SetStatus(false);
        }

        /// <summary>
        /// null shows fault, true shows active and false shows standby; Hidden, unlike Collapsed,
        /// keeps each lamp's layout space.
        /// </summary>
        public void SetStatus(bool? bSet)
        {
            if ((bSet == null))
            {
                ActiveLed.Visibility = Visibility.Hidden;
                StandbyLed.Visibility = Visibility.Hidden;
                FaultLed.Visibility = Visibility.Visible;
            }
            else if (bSet == true)
            {
                ActiveLed.Visibility = Visibility.Visible;
                StandbyLed.Visibility = Visibility.Hidden;
                FaultLed.Visibility = Visibility.Hidden;
            }
            else
            {
                ActiveLed.Visibility = Visibility.Hidden;
                StandbyLed.Visibility = Visibility.Visible;
                FaultLed.Visibility = Visibility.Hidden;
            }
        }
    }
}
