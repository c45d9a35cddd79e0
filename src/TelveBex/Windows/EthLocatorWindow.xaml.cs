/*
 * Lets the user scan the local network for printers, pick one to return its address to the caller,
 * or edit and save its network settings. When the window loads, the settings panel is hidden and a
 * scan runs on a BackgroundWorker while a modal WaitingWindow blocks the dialog. The completed
 * handler fills UniqueDevices, binds it to PrinterList, flags entries that share a MAC address and
 * selects the first row. Selecting a row copies that device into the shared printer field and the
 * edit boxes. Save validates the boxes, writes them to the device in the background, and then runs
 * the same scan again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TelveBex.CommunicationPorts;
using TelveBex.Communication;
using System.Windows.Automation.Provider;
using System.Threading;
using TelveBex.Tools;
using System.ComponentModel;
using System.Net;
using TelveBex.Models;
using System.Windows.Automation.Peers;
using TelveBex.Views;
using PrinterUpgrade;

namespace TelveBex.Windows
{
    public partial class EthLocatorWindow : Window
    {
        // numbers 48-57
        const String Numbers = "0123456789";
        // lower chars 97-122
        const string LowerChars = "abcdefghijklmnopqrstuvwxyz";
        // upper chars 65-90
        const String UpperChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        private const string CommentChars = ".-_,!:()=+[];";
        
        private struct CaretPoint
        {
            public int X;
            public int Y;
        }

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool GetCaretPos(out CaretPoint p);
        [System.Runtime.InteropServices.DllImportAttribute("user32.dll")]
        private static extern bool SetCaretPos(int X, int Y);

        /// <summary>
        /// Device shown in the edit boxes; set only by a row selection and read by Save, whose
        /// button is visible only while a row is selected.
        /// </summary>
        private EhernetPrinterData printer;
        /// <summary>
        /// Backs PrinterList, so list indexes and indexes into this list refer to the same device.
        /// </summary>
        private List<EhernetPrinterData> UniqueDevices = new List<EhernetPrinterData>();
        /// <summary>
        /// Text restored when an edit makes the name invalid; it is replaced by every name that
        /// passes the check in nameofprinter_TextChanged.
        /// </summary>
        private string previousName = string.Empty;
        string AllowedChars = Numbers + LowerChars + UpperChars + CommentChars;

        public string IPSelected { get; set; }

        public EthLocatorWindow()
        {
            this.Owner = Application.Current.MainWindow;
            InitializeComponent();
            this.Icon = (System.Windows.Media.ImageSource)IconManager.GetIcon();
            this.Loaded += EthLocatorWindow_Loaded;
        }

        void EthLocatorWindow_Loaded(object sender, RoutedEventArgs e)
        {
            GenericFunctions.SetRenderMode(this);

            // Called with nulls while the list is still empty, so the index is -1 and the edit
            // controls start hidden.
            MyDevices_SelectionChanged(null, null);
            Button_Refresh_Click(null, null);
        }

        /// <summary>
        /// on selection change show info of selected printer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MyDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // -1 also occurs when a scan sets ItemsSource to null, so each rescan hides the panel
            // until a row is selected again.
            int nSelected = PrinterList.SelectedIndex;
            if (nSelected == -1)
            {
                this.DhcpCheckBox.Visibility = System.Windows.Visibility.Hidden;
                this.IpAddressBox.Visibility = System.Windows.Visibility.Hidden;
                this.SubnetMaskBox.Visibility = System.Windows.Visibility.Hidden;
                this.GatewayBox.Visibility = System.Windows.Visibility.Hidden;
                this.PrinterNameBox.Visibility = System.Windows.Visibility.Hidden;
                this.SaveButton.Visibility = System.Windows.Visibility.Hidden;
                return;
            }
            this.DhcpCheckBox.Visibility = Visibility.Visible;
            this.IpAddressBox.Visibility = Visibility.Visible;
            this.SubnetMaskBox.Visibility = Visibility.Visible;
            this.GatewayBox.Visibility = Visibility.Visible;
            this.PrinterNameBox.Visibility = Visibility.Visible;
            this.SaveButton.Visibility = Visibility.Visible;

            // Valid because ItemsSource is UniqueDevices itself, so the row index addresses the
            // same list.
            printer = UniqueDevices[nSelected];
            UpdateIpDisplay(printer);
        }

        /// <summary>
        /// show info of printer
        /// </summary>
        private void UpdateIpDisplay(EhernetPrinterData device)
        {
            this.IpAddressBox.Address = device.IpAddress.ToString();
            this.SubnetMaskBox.Address = device.SubnetMask.ToString();
            this.GatewayBox.Address = device.Gateway.ToString();

            // IsChecked fires Checked or Unchecked only when its value changes, so the call below
            // applies the enabled state even when the box already had this value.
            this.DhcpCheckBox.IsChecked = device.DHCP ? true : false;
            // Setting PrinterNameBox.Text fires nameofprinter_TextChanged, which stores an
            // accepted name as previousName.
            if (this.PrinterName(device.PrinterName, AllowedChars))
            {
                this.PrinterNameBox.Text = device.PrinterName;
            }
            else
            {
                this.PrinterNameBox.Text = string.Empty;
            }
            bool? eddy = this.DhcpCheckBox.IsChecked;
            this.StaticSetting_ON(eddy.Value);
        }

        /// <summary>
        /// Checkbox changing state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkbutton_dhcp_Checked(object sender, RoutedEventArgs e)
        {
            this.StaticSetting_ON(this.DhcpCheckBox.IsChecked.Value);
        }

        private void checkbutton_dhcp_Unchecked(object sender, RoutedEventArgs e)
        {
            this.StaticSetting_ON(this.DhcpCheckBox.IsChecked.Value);
        }


        /// <summary>
        /// Enable/Disable the static setting if dhcp is selected or not
        /// </summary>
        private void StaticSetting_ON(bool DHCP_enable)
        {
            // Disabled boxes keep their values, and Save still validates and sends all three.
            this.IpAddressBox.IsEnabled = !DHCP_enable;
            this.SubnetMaskBox.IsEnabled = !DHCP_enable;
            this.GatewayBox.IsEnabled = !DHCP_enable;
        }


        /// <summary>
        /// Validates the network settings and the printer name entered
        /// </summary>
        /// <returns></returns>
        private bool CheckIp()
        {
            // The format checks run first, so each later Parse normally receives text that already
            // passed ValidateIPv4; the try blocks still turn any parse failure into a message.
            if (!GenericFunctions.ValidateIPv4(IpAddressBox.Address))
            {
                CustomMessageBox.ShowOK("IP Address is not a valid IP.", "c", MessageBoxImage.Hand);
                return false;
            }

            if (!GenericFunctions.ValidateIPv4(SubnetMaskBox.Address))
            {
                CustomMessageBox.ShowOK("Subnet Mask is not a valid IP.", "c", MessageBoxImage.Hand);
                return false;
            }

            if (!GenericFunctions.ValidateIPv4(GatewayBox.Address))
            {
                CustomMessageBox.ShowOK("Gateway is not a valid IP.", "c", MessageBoxImage.Hand);
                return false;
            }

            if (string.IsNullOrWhiteSpace(PrinterNameBox.Text) || string.IsNullOrEmpty(PrinterNameBox.Text))
            {
                CustomMessageBox.ShowOK("The printer name must not be empty.", "c", MessageBoxImage.Hand);
                return false;
            }

            byte[] ip;
            byte[] mask;
            byte[] gw;

            try
            {
                ip = System.Net.IPAddress.Parse(IpAddressBox.Address).GetAddressBytes();
            }
            catch (Exception)
            {
                CustomMessageBox.ShowOK("Bad IP configuration!", "", MessageBoxImage.Hand);
                return false;
            }

            try
            {
                mask = System.Net.IPAddress.Parse(SubnetMaskBox.Address).GetAddressBytes();
            }
            catch (Exception)
            {
                CustomMessageBox.ShowOK("Bad Subnet Mask configuration!", "", MessageBoxImage.Hand);
                return false;
            }

            try
            {
                gw = System.Net.IPAddress.Parse(GatewayBox.Address).GetAddressBytes();
            }
            catch (Exception)
            {
                CustomMessageBox.ShowOK("Bad Gateway configuration!", "", MessageBoxImage.Hand);
                return false;
            }

            // Only the first four bytes are compared; an IPv4 address yields exactly four.
            if (ip[0] == 0 && ip[1] == 0 && ip[2] == 0 && ip[3] == 0)
            {
                CustomMessageBox.ShowOK("IP Address must not be 0.0.0.0.", "c", MessageBoxImage.Hand);
                return false;
            }

            if (ip[0] == gw[0] && ip[1] == gw[1] && ip[2] == gw[2] && ip[3] == gw[3])
            {
                CustomMessageBox.ShowOK("IP Address and Gateway must not be the same.", "c", MessageBoxImage.Hand);
                return false;
            }

            // no gateway configured
            if (gw[0] == 0 && gw[1] == 0 && gw[2] == 0 && gw[3] == 0)
                return true;

            byte[] result = new byte[4];
            for (int i = 0; i < 4; i++)
                result[i] = (byte)(ip[i] & mask[i]);

            byte[] result2 = new byte[4];
            for (int i = 0; i < 4; i++)
                result2[i] = (byte)(gw[i] & mask[i]);

            for (int i = 0; i < 4; i++)
            {
                if (result[i] != result2[i])
                {
                    CustomMessageBox.ShowOK("Gateway is not in same network with IP-Address and Subnet-Mask.", "c", MessageBoxImage.Hand);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Compares each pair of MAC addresses without regard to case and marks both entries of
        /// every match as not unique. For MACs "aa", "bb", "AA", the pass for index 0 flags entries
        /// 0 and 2, and index 2 is then skipped.
        /// </summary>
        private void CheckIdentity(ref List<EhernetPrinterData> ListOfDevices)
        {
            for (int i = 0; i < ListOfDevices.Count; ++i)
            {
                // An entry already flagged here had all its duplicates flagged when the first
                // entry of its group was checked, so it needs no second pass.
                if (!ListOfDevices[i].IsUnique)     // again skip comared devices
                    continue;
                string masterMac = ListOfDevices[i].MacAddress.ToUpper();

                for (int k = i + 1; k < ListOfDevices.Count; ++k)
                {
                    string slaveMac = ListOfDevices[k].MacAddress.ToUpper();
                    if (masterMac.CompareTo(slaveMac) == 0)
                    {
                        ListOfDevices[i].IsUnique = false;
                        ListOfDevices[k].IsUnique = false;
                    }
                }
            }
        }


        /// <summary>
        /// Refresh Button is clicked.
        /// </summary>
        private void Button_Refresh_Click(object sender, RoutedEventArgs e)
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Searching for ethernet devices");

            // Both values go straight to EnumEthDevicesEPD.
            int ScanRetries = 50;
            int ScanTimeout = 500;

            // Clears the list before the scan; this also fires SelectionChanged with -1, which
            // hides the edit panel.
            PrinterList.ItemsSource = null;

            BackgroundWorker worker = new BackgroundWorker();
            WaitingWindow WaitWindow = new WaitingWindow();
            WaitWindow.Owner = Application.Current.MainWindow;

            // Runs on a worker thread; a failed scan stores false instead of a list.
            worker.DoWork +=
                delegate (object s, DoWorkEventArgs args)
                {
                    WaitingWindow.SetWaitingWindowText(WaitWindow, "DEVICE SEARCH", "Press Discover to Find Connected Calrovia Devices.", "Press Discover to Find Connected Calrovia Devices.");

                    try
                    {
                        args.Result = CommLayer.EnumEthDevicesEPD(ScanRetries, ScanTimeout);
                    }
                    catch (Exception)
                    {
                        args.Result = false;
                    }
                };

            worker.RunWorkerCompleted +=
                delegate (object s, RunWorkerCompletedEventArgs args)
                {
                    WaitWindow.Close();
                    // Any result that is not a list, such as the false set on an exception,
                    // becomes an empty list and ends in the "No devices" message.
                    UniqueDevices = args.Result as List<EhernetPrinterData> ?? new List<EhernetPrinterData>();

                    if (UniqueDevices.Count == 0)
                    {
                        CustomMessageBox.ShowOK("No devices were found.", "ERROR", MessageBoxImage.Warning);
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "No devices found");
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, string.Format("Found Devices : {0}", UniqueDevices.Count));

                        PrinterList.ItemsSource = UniqueDevices;

                        // Runs after binding, on the same list object that the view shows.
                        CheckIdentity(ref UniqueDevices);
                    }

                    // Selecting row 0 fires SelectionChanged, which fills the edit boxes for the
                    // first device.
                    if (UniqueDevices.Count > 0)
                        PrinterList.SelectedIndex = 0;
                };

            // ShowDialog blocks this handler until the completed handler closes WaitWindow, so the
            // user cannot use the dialog during the scan.
            worker.RunWorkerAsync(WaitWindow);
            WaitWindow.ShowDialog();
        }

        /// <summary>
        /// Sets which is marked in the list window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Ok_Click(object sender, RoutedEventArgs e)
        {
            int current_selected = PrinterList.SelectedIndex;
            if (current_selected == -1)
                return;

            // The caller reads IPSelected after the dialog returns true.
            IPSelected = UniqueDevices[current_selected].IpAddress.ToString();
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// was on double click on list cell: behaves the same as clicking the OK button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void on_cell_double_click(object sender, MouseButtonEventArgs e)
        {
            // Reuses the OK path, so a double click with no row selected does nothing.
            Button_Ok_Click(null, null);
        }

        /// <summary>
        /// Checks that every character of the string is one of the allowed characters
        /// </summary>
        /// <param name="textString"></param>
        /// <param name="allow"></param>
        /// <returns></returns>
        private bool PrinterName(string textString, string allow)
        {
            // An empty string contains no characters and passes.
            foreach (char c in textString)
            {
                if (allow.Contains(c.ToString()))
                {
                    continue;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Event occurs when the text in PrinterNameBox.Text changes, makes
        /// sure that the user doesnt enter any invalid characters as detailed
        /// by the PrinterName() method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void nameofprinter_TextChanged(object sender, TextChangedEventArgs e)
        {
            string typedText = this.PrinterNameBox.Text;
            // Caret index and the Win32 caret position are read before the text is reset, because
            // assigning Text moves the caret.
            int caret = PrinterNameBox.CaretIndex;
            CaretPoint caretPoint;
            GetCaretPos(out caretPoint);

            if (PrinterName(typedText, AllowedChars))
            {
                previousName = typedText;
            }
            else
            {
                // Assigning Text fires this handler again with previousName; when that text passed
                // the check before, the nested call only stores it again.
                this.PrinterNameBox.Text = previousName;
                if (caret > 0)
                {
                    // Moves the caret back one place, as if the rejected text came from one typed
                    // character.
                    this.PrinterNameBox.CaretIndex = caret - 1;
                }
                else
                {
                    this.PrinterNameBox.CaretIndex = caret;
                }

                // Puts the Win32 caret back at the screen point read before the reset.
                SetCaretPos(caretPoint.X, caretPoint.Y);
            }
        }

        /// <summary>
        /// On Clicking of the save button. Saves the network settings to the selected printer
        /// and searches the network again when done
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Save_Click(object sender, RoutedEventArgs e)
        {    
            if (CheckIp() == false)
                return;

            MessageBoxResult print_box = MessageBoxResult.Yes;
            // IsUnique was set by CheckIdentity after the last scan; a duplicate MAC needs the
            // user's consent before anything is written.
            if (!printer.IsUnique)
            {
                print_box = CustomMessageBox.ShowYesNo("More than one device uses this MAC address. Save the settings anyway?", "", MessageBoxImage.Question);
            }
            if (print_box == MessageBoxResult.Yes)
            {
                // Values are copied on the UI thread, because WPF controls can only be read on
                // that thread and the worker uses only these locals.
                string SourceIpAddress = printer.IpAddress.ToString();
                string SourceMacAddress = printer.MacAddress;
                bool UseDhcp = this.DhcpCheckBox.IsChecked.Value;
                string NewIpAddress = IpAddressBox.Address;
                string SubnetMask = this.SubnetMaskBox.Address;
                string Gateway = GatewayBox.Address;
                string PrinterName = this.PrinterNameBox.Text;

                BackgroundWorker worker = new BackgroundWorker();
                WaitingWindow WaitWindow = new WaitingWindow();
                WaitWindow.Owner = Application.Current.MainWindow;

                worker.DoWork +=
                    delegate (object s, DoWorkEventArgs args1)
                    {
                        WaitingWindow.SetWaitingWindowText(WaitWindow, "SET NETWORK SETTINGS", "Saving network settings in EthSmall flash sections", "Saving network settings in EthSmall flash sections");
                        try
                        {
                            // The current IP and MAC of the device are sent together with the new
                            // settings.
                            args1.Result = CommLayer.SaveEthDevData(SourceIpAddress, SourceMacAddress, UseDhcp, NewIpAddress, SubnetMask, Gateway, PrinterName);
                            if ((bool?)args1.Result == true)
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Saved Ethernet Settings to Nand Flash");
                            }
                            // Keeps the wait window open five seconds after the save call returns,
                            // so the rescan starts at least that much later.
                            Thread.Sleep(5000);
                        }
                        catch (Exception)
                        {
                            args1.Result = false;
                        }
                    };

                worker.RunWorkerCompleted +=
                    delegate (object s, RunWorkerCompletedEventArgs args2)
                    {
                        WaitWindow.Close();
                        // A null result is reported separately from false, which covers both a
                        // failed save and an exception.
                        if (args2.Result == null)
                        {
                            CustomMessageBox.ShowOK("Failed to set Network Settings", "", MessageBoxImage.Hand);
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Failed to set Network Settings");
                            return;
                        }

                        if ((bool)args2.Result == true)
                        {
                            // On success the list is rebuilt by a fresh scan, which also resets
                            // the selection and the edit boxes.
                            Button_Refresh_Click(null, null);
                            return;
                        }
                        else if ((bool)args2.Result == false)
                        {
                            CustomMessageBox.ShowOK("Failed to save the new settings", "", MessageBoxImage.Hand);
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Failed to save the new settings");
                            return;
                        }
                    };

                worker.RunWorkerAsync(WaitWindow);
                WaitWindow.ShowDialog();
            }
        }

        public class ScanContext { }
        public class SaveContext { }
    }
}
