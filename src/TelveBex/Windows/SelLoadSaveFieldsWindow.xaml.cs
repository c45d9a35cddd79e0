/*
 * Lets the user pick which data groups (setup, logo, advanced fonts, blackmark) to act on,
 * starting from a ProtocollDataAvailable passed in by the caller. The constructor shows a checkbox
 * only for each group marked available, sets its initial tick from the matching ToSave flag and an
 * optional DEFAULTFIELD, and collapses the rows of missing groups. From then on, a checkbox's
 * IsEnabled records whether its group is available. ValidateData counts only enabled, checked
 * boxes to drive the OK button, and DataFromUIAvailable reads the same state back into a fresh
 * ProtocollDataAvailable once the dialog is done.
 */
using System.Windows;

namespace TelveBex.Windows
{
    /// <summary>
    /// Logica di interazione per SelLoadSaveFieldsWindow.xaml
    /// </summary>
    public partial class SelLoadSaveFieldsWindow : Window
    {
        /// <summary>
        /// Holds the object given to the constructor; the constructor reads it to set up the
        /// checkboxes, and nothing here writes the user's choices back into it.
        /// </summary>
        private ProtocollDataAvailable _dataAvailable;

        public ProtocollDataAvailable DataAvailable
        {
            get { return _dataAvailable; }
            set { _dataAvailable = value; }
        }

        public ProtocollDataAvailable DataFromUIAvailable
        {
            get
            {
                // A new object is built on each read, so the caller gets the checkbox state at
                // that moment rather than the object it passed in.
                ProtocollDataAvailable dataFromUI = new ProtocollDataAvailable();
                dataFromUI.Init();
                // Each ToSave flag starts false and becomes true only when its box is both enabled
                // and checked; for example, Setup enabled but unchecked gives SetupDataAvailable
                // true and SetupDataToSave false. Available flags are only ever set to true here,
                // so a disabled group keeps whatever Init leaves.
                dataFromUI.SetupDataToSave = false;
                if (SetupCheckBox.IsEnabled)
                {
                    dataFromUI.SetupDataAvailable = true;
                    if (SetupCheckBox.IsChecked == true)
                    {
                        dataFromUI.SetupDataToSave = true;
                    }
                }
                dataFromUI.LogoDataToSave = false;
                if (LogoCheckBox.IsEnabled)
                {
                    dataFromUI.LogoDataAvailable = true;
                    if (LogoCheckBox.IsChecked == true)
                    {
                        dataFromUI.LogoDataToSave = true;
                    }
                }
                dataFromUI.AFontsDataToSave = false;
                if (AdvancedFontsCheckBox.IsEnabled)
                {
                    dataFromUI.AFontsDataAvailable = true;
                    if (AdvancedFontsCheckBox.IsChecked == true)
                    {
                        dataFromUI.AFontsDataToSave = true;
                    }
                }
                dataFromUI.BlackmarkIntToSave = false;
                if (BlackmarkCheckBox.IsEnabled)
                {
                    dataFromUI.BlackmarkIntAvailable = true;
                    if (BlackmarkCheckBox.IsChecked == true)
                    {
                        dataFromUI.BlackmarkIntToSave = true;
                    }
                }
                return dataFromUI;
            }
        }

        /// <summary>
        /// The parameter named _dataAvailable shadows the field, which is why the value is stored
        /// through the DataAvailable property. The owner is the application's main window, which
        /// CenterOwner in the markup uses to centre the dialog.
        /// </summary>
        public SelLoadSaveFieldsWindow(string strMessageString, ProtocollDataAvailable _dataAvailable, DEFAULTFIELD df)
        {
            this.InitializeComponent();
            this.Icon = Tools.IconManager.GetIcon();
            this.Owner = Application.Current.MainWindow;
            this.DataAvailable = _dataAvailable;
            // A null or whitespace message leaves the label empty, but its 40-unit row still takes
            // space.
            if (!string.IsNullOrWhiteSpace(strMessageString))
            {
                MessageLabel.Content = strMessageString;
            }

            // Setting IsChecked to a value other than the current one raises Checked or Unchecked,
            // which runs ValidateData(true) and updates the OK button while the window is still
            // being built.
            if (this.DataAvailable.SetupDataAvailable)
            {
                this.SetupCheckBox.IsEnabled = true;
                if (this.DataAvailable.SetupDataToSave)
                    SetupCheckBox.IsChecked = true;
                else
                    SetupCheckBox.IsChecked = false;
            }
            else
            {
                // Disabling the box is what marks the group as absent for ValidateData and
                // DataFromUIAvailable. Hiding alone would keep the row's space, so the row height
                // is also set to 0.
                this.SetupCheckBox.IsEnabled = false;
                this.SetupCheckBox.Visibility = System.Windows.Visibility.Hidden;
                // The old height is read before zeroing so the window can shrink by exactly that
                // amount; each missing group takes 30 off, so with Setup and Logo absent the
                // window goes from 260 to 200.
                GridLength g = MainGrid.RowDefinitions[1].Height;
                MainGrid.RowDefinitions[1].Height = new GridLength(0);
                this.Height -= g.Value;
            }

            if (this.DataAvailable.LogoDataAvailable)
            {
                this.LogoCheckBox.IsEnabled = true;
                if (this.DataAvailable.LogoDataToSave)
                    LogoCheckBox.IsChecked = true;
                else
                    LogoCheckBox.IsChecked = false;
            }
            else
            {
                this.LogoCheckBox.IsEnabled = false;
                this.LogoCheckBox.Visibility = System.Windows.Visibility.Hidden;
                GridLength g = MainGrid.RowDefinitions[2].Height;
                MainGrid.RowDefinitions[2].Height = new GridLength(0);
                this.Height -= g.Value;
            }

            if (this.DataAvailable.AFontsDataAvailable)
            {
                this.AdvancedFontsCheckBox.IsEnabled = true;
                if (this.DataAvailable.AFontsDataToSave)
                    AdvancedFontsCheckBox.IsChecked = true;
                else
                    AdvancedFontsCheckBox.IsChecked = false;
            }
            else
            {
                this.AdvancedFontsCheckBox.IsEnabled = false;
                this.AdvancedFontsCheckBox.Visibility = System.Windows.Visibility.Hidden;
                GridLength g = MainGrid.RowDefinitions[3].Height;
                MainGrid.RowDefinitions[3].Height = new GridLength(0);
                this.Height -= g.Value;
            }

            if (this.DataAvailable.BlackmarkIntAvailable)
            {
                this.BlackmarkCheckBox.IsEnabled = true;
                if (this.DataAvailable.BlackmarkIntToSave)
                    BlackmarkCheckBox.IsChecked = true;
                else
                    BlackmarkCheckBox.IsChecked = false;
            }
            else
            {
                this.BlackmarkCheckBox.IsEnabled = false;
                this.BlackmarkCheckBox.Visibility = System.Windows.Visibility.Hidden;
                GridLength g = MainGrid.RowDefinitions[4].Height;
                MainGrid.RowDefinitions[4].Height = new GridLength(0);
                this.Height -= g.Value;
            }

            // Runs after the availability checks so a default only ticks a box that is enabled. It
            // never clears the others, so a group whose ToSave flag was already true stays checked
            // alongside the default; NONE and unlisted values change nothing.
            switch (df)
            {
                case DEFAULTFIELD.NONE:
                    {
                        break;
                    }
                case DEFAULTFIELD.SETUP:
                    {
                        if (this.SetupCheckBox.IsEnabled)
                        {
                            this.SetupCheckBox.IsChecked = true;
                        }
                        break;
                    }
                case DEFAULTFIELD.LOGO:
                    {
                        if (this.LogoCheckBox.IsEnabled)
                        {
                            this.LogoCheckBox.IsChecked = true;
                        }
                        break;
                    }
                case DEFAULTFIELD.ADVANCEDFONTS:
                    {
                        if (this.AdvancedFontsCheckBox.IsEnabled)
                        {
                            this.AdvancedFontsCheckBox.IsChecked = true;
                        }
                        break;
                    }
                case DEFAULTFIELD.BLACKMARK:
                    {
                        if (this.BlackmarkCheckBox.IsEnabled)
                        {
                            this.BlackmarkCheckBox.IsChecked = true;
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Valida i dati
        /// </summary>
        public bool ValidateData(bool gestOkButton)
        {
            // Returns true when at least one enabled checkbox is checked; a disabled box counts as
            // unselected even if its IsChecked is true. The null checks let it run while a control
            // field is not yet assigned.
            bool result = false;
            if (SetupCheckBox != null && SetupCheckBox.IsEnabled)
            {
                if (SetupCheckBox.IsChecked == true)
                {
                    result = true;
                }
            }
            if (LogoCheckBox != null && LogoCheckBox.IsEnabled)
            {
                if (LogoCheckBox.IsChecked == true)
                {
                    result = true;
                }
            }
            if (AdvancedFontsCheckBox != null && AdvancedFontsCheckBox.IsEnabled)
            {
                if (AdvancedFontsCheckBox.IsChecked == true)
                {
                    result = true;
                }
            }
            if (BlackmarkCheckBox != null && BlackmarkCheckBox.IsEnabled)
            {
                if (BlackmarkCheckBox.IsChecked == true)
                {
                    result = true;
                }
            }

            // Only the checkbox handlers pass true; the OK click passes false, so a click
            // re-checks the rule without altering the button.
            if (OkButton != null && gestOkButton)
            {
                if (result)
                    OkButton.IsEnabled = true;
                else
                    OkButton.IsEnabled = false;
            }

            return result;
        }
        /// <summary>
        /// Evento di click su OK
        /// </summary>
        private void OkButtonUserControl_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult true tells the caller of ShowDialog that OK was accepted; Cancel closes
            // through IsCancel in the markup without reaching this handler.
            if (ValidateData(false))
            {
                DialogResult = true;
                this.Close();
            }
        }

        /// <summary>
        /// The markup routes both Checked and Unchecked to each of these handlers, so every toggle
        /// re-evaluates whether OK is enabled.
        /// </summary>
        private void Setup_CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            ValidateData(true);
        }
        private void Logo_CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            ValidateData(true);
        }
        private void AdvFont_CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            ValidateData(true);
        }
        private void Blackmark_CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            ValidateData(true);
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on Loaded, after the constructor has already sized the window and set the
            // checkboxes.
            GenericFunctions.SetRenderMode(this);
        }

        /// <summary>
        /// Names the group the constructor ticks by default; NONE leaves the checkboxes as set from
        /// the ToSave flags.
        /// </summary>
        public enum DEFAULTFIELD
        {
            NONE = 0,
            SETUP = 1,
            LOGO = 2,
            ADVANCEDFONTS = 3,
            BLACKMARK = 4
        }
    }
}
