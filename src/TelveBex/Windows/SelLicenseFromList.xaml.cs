/*
 * Shows the given license codes as a list numbered from 1 and preselects the first entry. OK or a
 * double-click stores the chosen code in LicenseCodeSelect and closes the window with DialogResult
 * true; Cancel leaves it null. Extra-info lines are joined into the label, or that row is
 * collapsed and the window shrunk when there are none.
 */
using System.Windows;
using System.Windows.Input;
using TelveBex.Tools;

namespace TelveBex.Windows
{
	/// <summary>
	/// Interaction logic for SelLicenseFromList.xaml
	/// </summary>
	public partial class SelLicenseFromList : Window
	{
		public string[] LicenseCodes { get; set; }

		public string LicenseCodeSelect { get; set; }

		public SelLicenseFromList(string[] _strLicenseCodes,string[] _strExtraInfo)
		{
			InitializeComponent();

			this.Icon = IconManager.GetIcon();
			this.Owner = Application.Current.MainWindow;

            
            //准备Listbox
            LicenseCodes = _strLicenseCodes;
            // Display numbers start at 1, so list index 0 shows as "1. code" yet still maps to
            // LicenseCodes[0].
            int Item = 1;
			foreach (string strSingleItem in LicenseCodes)
            {
                string strItem = (Item++).ToString() + ". " + strSingleItem;
				licenseListBox.Items.Add(strItem);
            }
			// Preselecting index 0 ensures OK reads a valid index whenever at least one code was
			// given.
			licenseListBox.SelectedIndex = 0;
            LicenseCodeSelect = null;

            //设置额外信息
            if (_strExtraInfo != null && _strExtraInfo.Length > 0)
            {
                string strExInfo = "";
                foreach (string strEx in _strExtraInfo)
                {
                    strExInfo = strExInfo + strEx + "\r\n";
                }

                this.labelExtraInfo.Content = strExInfo;
            }
            else
            {
                 GridLength gl = mainGrid.RowDefinitions[1].Height;
                mainGrid.RowDefinitions[1].Height = new GridLength (0);
                // Removes the collapsed row's 80 units from the window, so 360 becomes 280 and the
                // other rows keep their sizes.
                this.Height -= gl.Value;
            }
            
		}

		void Field_Validated_Click(object sender, RoutedEventArgs e)
		{
			// The list index lines up with LicenseCodes because items were added in array order.
			LicenseCodeSelect = LicenseCodes[licenseListBox.SelectedIndex];
			DialogResult = true;
			this.Close();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			GenericFunctions.SetRenderMode(this);
		}

		private void lvSelectList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Guards against index -1 when the double-click lands while nothing is selected.
			if (licenseListBox.SelectedIndex >= 0)
				Field_Validated_Click(null, null);
		}
	}
}
