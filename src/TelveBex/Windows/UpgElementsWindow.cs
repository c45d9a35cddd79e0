/*
 * Code-behind for the upgrade-element dialog. The constructor reads the offered component set and,
 * for each kind of component, either shows a pre-checked checkbox or collapses that row and
 * shrinks the window by the row's height. When a complete upgrade is forced, the shown boxes stay
 * checked but are disabled. Every Checked or Unchecked event re-runs ValidateData to enable or
 * disable OK, and OK closes with DialogResult true only if validation passes.
 * ModulesFromUIAvailable turns the checkbox states back into a component set, using each box's Tag
 * to pick the variant that was offered.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using TelveBex.Models;
using TelveBex.Communication;


namespace TelveBex.Windows
{
    /// <summary>
    /// Interaction logic for UpgElements.xaml
    /// </summary>
    public partial class UpgElementsWindow : Window
    {
        /// <summary>
        /// When true, every shown box is checked and locked, and ValidateData always reports a
        /// selection.
        /// </summary>
        public bool ForceCompleteUpgrade { get; set; }
        public PSWComponents ModulesAvailable { get; set; }

        /// <summary>
        /// Builds a new set on every read. Disabled but checked boxes still count, so under a
        /// forced upgrade every offered component is returned. Collapsed boxes were unchecked in
        /// the constructor, so they add nothing.
        /// </summary>
        public PSWComponents ModulesFromUIAvailable
        {
            get
            {
                PSWComponents psw = new PSWComponents();

                if (FwCheckBox.IsChecked == true)
                {
                    psw.Add(PSWComponents.PSWCOMPONENTS.FW);
                }

                if (FontsCheckBox.IsChecked == true)
                {
                    // The Tag is read only when the box is checked, which happens only after the
                    // constructor has set it. 0 means MOD_BFONTS was offered and 1 means
                    // MOD_AFONTS, so the selection maps back to the same variant.
                    if ((int)FontsCheckBox.Tag == 0)
                    {
                        psw.Add(PSWComponents.PSWCOMPONENTS.MOD_BFONTS);
                    }
                    else if ((int)FontsCheckBox.Tag == 1)
                    {
                        psw.Add(PSWComponents.PSWCOMPONENTS.MOD_AFONTS);
                    }
                }

                if (FlashDiskCheckBox.IsChecked == true)
                {
                    // Same Tag mapping as fonts: 0 means MOD_BFLASHDISK and 1 means
                    // MOD_AFLASHDISK.
                    if ((int)FlashDiskCheckBox.Tag == 0)
                    {
                        psw.Add(PSWComponents.PSWCOMPONENTS.MOD_BFLASHDISK);
                    }
                    else if ((int)FlashDiskCheckBox.Tag == 1)
                    {
                        psw.Add(PSWComponents.PSWCOMPONENTS.MOD_AFLASHDISK);
                    }
                }

                if (AlgorithmsCheckBox.IsChecked == true)
                {
                    psw.Add(PSWComponents.PSWCOMPONENTS.MOD_ALOGOS);
                }

                if (UnknownCheckBox.IsChecked == true)
                {
                    psw.Add(PSWComponents.PSWCOMPONENTS.MOD_AUNKNOWN);
                }

                return psw;
            }
        }

        public UpgElementsWindow(string strMessageString, PSWComponents _modulesAvailable, bool _bForceCompleteUpgrade)
        {
            // Must come first, because the named controls and MainGrid do not exist until the XAML
            // is loaded.
            InitializeComponent();

            Icon = TelveBex.Tools.IconManager.GetIcon();
            // The XAML uses WindowStartupLocation CenterOwner, so the owner set here decides where
            // the dialog appears.
            Owner = Application.Current.MainWindow;
    
            ModulesAvailable = _modulesAvailable;
            ForceCompleteUpgrade = _bForceCompleteUpgrade;

            // A null or empty message leaves the label blank.
            if (Tools.ConsoleManager.IsNotNullOrEmptyString(strMessageString))
            {
                MessageLabel.Content = strMessageString;
            }

            // Starts from the XAML height of 340 and removes one row height for each missing
            // component. The amount is taken from row 1 (30), so all checkbox rows must keep the
            // same height. Example: only firmware offered gives 340 - 4 × 30 = 220.
            double heightDespawn = Height;
            double heightToRemove = MainGrid.RowDefinitions[1].Height.Value;

            if (ModulesAvailable.HasComponent(PSWComponents.PSWCOMPONENTS.FW))
            {
                FwCheckBox.IsEnabled = true;
                // Setting IsChecked raises Checked, so ValidateData already runs here.
                // ForceCompleteUpgrade has been assigned above, so it sees the right value.
                FwCheckBox.IsChecked = true;
                // The box is checked before it is disabled, so a forced upgrade shows the
                // component as selected but unchangeable.
                if (ForceCompleteUpgrade) FwCheckBox.IsEnabled = false;
            }
            else
            {
                FwCheckBox.IsChecked = false;
                FwCheckBox.Visibility = System.Windows.Visibility.Collapsed;
                // The row height is set to zero as well as collapsing the box, so no gap is left
                // where the checkbox was.
                MainGrid.RowDefinitions[Grid.GetRow(FwCheckBox)].Height = new GridLength(0);
                heightDespawn -= heightToRemove;
            }

            // If both font variants are offered, B wins because it is tested first; only one fonts
            // entry can ever be selected.
            if (ModulesAvailable.HasComponent(PSWComponents.PSWCOMPONENTS.MOD_BFONTS))
            {
                FontsCheckBox.IsEnabled = true;
                FontsCheckBox.IsChecked = true;
                FontsCheckBox.Tag = 0;
                if (ForceCompleteUpgrade) FontsCheckBox.IsEnabled = false;
            }
            else if (ModulesAvailable.HasComponent(PSWComponents.PSWCOMPONENTS.MOD_AFONTS))
            {
                FontsCheckBox.IsEnabled = true;
                FontsCheckBox.IsChecked = true;
                FontsCheckBox.Tag = 1;
                if (ForceCompleteUpgrade) FontsCheckBox.IsEnabled = false;
            }
            else
            {
                FontsCheckBox.IsChecked = false;
                FontsCheckBox.Visibility = System.Windows.Visibility.Collapsed;
                MainGrid.RowDefinitions[Grid.GetRow(FontsCheckBox)].Height = new GridLength(0);
                heightDespawn -= heightToRemove;
            }

            // The same B-before-A order applies to the flash disk.
            if (ModulesAvailable.HasComponent(PSWComponents.PSWCOMPONENTS.MOD_BFLASHDISK))
            {
                FlashDiskCheckBox.IsEnabled = true;
                FlashDiskCheckBox.IsChecked = true;
                FlashDiskCheckBox.Tag = 0;
                if (ForceCompleteUpgrade) FlashDiskCheckBox.IsEnabled = false;
            }
            else if (ModulesAvailable.HasComponent(PSWComponents.PSWCOMPONENTS.MOD_AFLASHDISK))
            {
                FlashDiskCheckBox.IsEnabled = true;
                FlashDiskCheckBox.IsChecked = true;
                FlashDiskCheckBox.Tag = 1;
                if (ForceCompleteUpgrade) FlashDiskCheckBox.IsEnabled = false;
            }
            else
            {
                FlashDiskCheckBox.IsChecked = false;
                FlashDiskCheckBox.Visibility = System.Windows.Visibility.Collapsed;
                MainGrid.RowDefinitions[Grid.GetRow(FlashDiskCheckBox)].Height = new GridLength(0);
                heightDespawn -= heightToRemove;
            }

            if (ModulesAvailable.HasComponent(PSWComponents.PSWCOMPONENTS.MOD_ALOGOS))
            {
                AlgorithmsCheckBox.IsEnabled = true;
                AlgorithmsCheckBox.IsChecked = true;
                AlgorithmsCheckBox.Tag = 1;
                if (ForceCompleteUpgrade) AlgorithmsCheckBox.IsEnabled = false;
            }
            else
            {
                AlgorithmsCheckBox.IsChecked = false;
                AlgorithmsCheckBox.Visibility = System.Windows.Visibility.Collapsed;
                MainGrid.RowDefinitions[Grid.GetRow(AlgorithmsCheckBox)].Height = new GridLength(0);
                heightDespawn -= heightToRemove;
            }

            if (ModulesAvailable.HasComponent(PSWComponents.PSWCOMPONENTS.MOD_AUNKNOWN))
            {
                UnknownCheckBox.IsEnabled = true;
                UnknownCheckBox.IsChecked = true;
                UnknownCheckBox.Tag = 1;
                if (ForceCompleteUpgrade) UnknownCheckBox.IsEnabled = false;
            }
            else
            {
                UnknownCheckBox.IsChecked = false;
                UnknownCheckBox.Visibility = System.Windows.Visibility.Collapsed;
                MainGrid.RowDefinitions[Grid.GetRow(UnknownCheckBox)].Height = new GridLength(0);
                heightDespawn -= heightToRemove;
            }

            // Applied once, after every absent row has been subtracted.
            Height = heightDespawn;

        }

        /// <summary>
        /// Reports whether anything will be installed. Only enabled, checked boxes count; disabled
        /// ones are covered by the ForceCompleteUpgrade rule below. With gestOkButton false it only
        /// returns the result and leaves OK untouched.
        /// </summary>
        public bool ValidateData(bool gestOkButton)
        {
            bool isSelected = false;

            // FW CHECKBOX
            if (FwCheckBox != null && FwCheckBox.IsEnabled)
            {
                if (FwCheckBox.IsChecked == true)
                {
                    isSelected = true;
                }
            }

            // Fonts CHECKBOX
            if (FontsCheckBox != null && FontsCheckBox.IsEnabled)
            {
                if (FontsCheckBox.IsChecked == true)
                {
                    isSelected = true;
                }
            }

            // Flashdisk CHECKBOX
            if (FlashDiskCheckBox != null && FlashDiskCheckBox.IsEnabled)
            {
                if (FlashDiskCheckBox.IsChecked == true)
                {
                    isSelected = true;
                }
            }

            // Algorithms CHECKBOX
            if (AlgorithmsCheckBox != null && AlgorithmsCheckBox.IsEnabled)
            {
                if (AlgorithmsCheckBox.IsChecked == true)
                {
                    isSelected = true;
                }
            }

            // Unknown CHECKBOX
            if (UnknownCheckBox != null && UnknownCheckBox.IsEnabled)
            {
                if (UnknownCheckBox.IsChecked == true)
                {
                    isSelected = true;
                }
            }

            // Under a forced upgrade every shown box is disabled, so the checks above find
            // nothing; this line makes the result true anyway.
            if (ForceCompleteUpgrade)
            {
                isSelected = true;
            }

            // The null check covers calls that arrive before the button exists.
            if (OkButton != null && gestOkButton)
            {
                if (isSelected)
                {
                    OkButton.IsEnabled = true;
                }
                else
                {
                    OkButton.IsEnabled = false;
                }
            }

            return isSelected;
        }

        /// <summary>
        /// All five handlers are wired to both Checked and Unchecked, so OK follows each change in
        /// either direction.
        /// </summary>
        private void CheckBoxFW_CheckedChanged(object sender, RoutedEventArgs e)
        {
            ValidateData(true);
        }

        private void CheckBoxFonts_CheckedChanged(object sender, RoutedEventArgs e)
        {
            ValidateData(true);
        }

        private void CheckBoxFlashdisk_CheckedChanged(object sender, RoutedEventArgs e)
        {
            ValidateData(true);
        }

        private void CheckBoxAlgorithms_CheckedChanged(object sender, RoutedEventArgs e)
        {
            ValidateData(true);
        }

        private void CheckBoxUnknown_CheckedChanged(object sender, RoutedEventArgs e)
        {
            ValidateData(true);
        }

        // GUI FUNCTIONS
        // Ok button. Gets value from checkboxes and initates the update
        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            // Validates again without changing OK's state. If nothing is selected, the dialog
            // simply stays open.
            if (ValidateData(false))
            {
                // Setting DialogResult is what reports acceptance to the caller of ShowDialog;
                // Cancel, marked IsCancel in the XAML, leaves it false.
                DialogResult = true;
                this.Close();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs once the window has loaded, after the constructor has finished the layout.
            GenericFunctions.SetRenderMode(this);
        }
    }
}
