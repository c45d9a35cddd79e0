/*
 * Lets the user pick one connection type for a device and builds a CommPortSettings from the
 * controls of that type. The constructor fills the serial and USB printer lists, and the HID and
 * scanner lists when their feature flags allow; it collapses the grid rows of any disabled
 * section. OnLoaded then highlights the panel and list entry matching the settings passed in.
 * Every highlight goes through UpdateUIPanelIndicatorSelection, which stores the chosen type in
 * _tcp, and that field alone decides which controls CurrentSettings and ValidateData read. ClickOK
 * runs ValidateData and closes with a true result only when it passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using TelveBex.Communication;
using TelveBex.CommunicationPorts;
using TelveBex.Tools;
using PrinterUpgrade;

namespace TelveBex.Windows
{
    public partial class ComunicationWindow : Window
    {
        #region Interfaz grafica

        /// <summary>
        /// Names the five connection sections of the dialog. CurrentSettings maps each value
        /// one-to-one onto a ComPort.COMMPORTTYPE, and ValidateData picks the control to check from
        /// it.
        /// </summary>
        public enum TypeCommunicationPorts
        {
            TYPE_COM_SERIAL,
            TYPE_COM_USBPRN,
            TYPE_COM_ETH,
            TYPE_COM_USBHID,
            TYPE_COM_USBSCANNER
        } ;
        #endregion	//Interfaz grafica
        #region Funcionamiento

        /// <summary>
        /// Holds the serial port names in the same order as the serialComboBox items, so an index
        /// from the combo box can be used here directly. For decorated entries the combo box shows
        /// extra text in parentheses, while this list keeps only the bare name that gets saved and
        /// compared.
        /// </summary>
        List<string> _comPortList;
        /// <summary>
        /// Settings given by the caller. They become the DataContext and drive the initial
        /// selection in OnLoaded, while the caller reads the result from CurrentSettings as a new
        /// object.
        /// </summary>
        CommPortSettings _CommPortSettings;
        /// <summary>
        /// Selected connection type. It starts as serial and changes only when
        /// UpdateUIPanelIndicatorSelection receives one of the five panels, so before OnLoaded runs
        /// CurrentSettings reads the serial controls.
        /// </summary>
        TypeCommunicationPorts _tcp=TypeCommunicationPorts.TYPE_COM_SERIAL;
        public CommPortSettings CurrentSettings
        {
            // Builds a fresh settings object from the controls of the selected section only;
            // values typed into the other sections are ignored.
            get
            {
                var st = new CommPortSettings();
                switch (CurrentTypeCommunicationPorts)
                {
                    case TypeCommunicationPorts.TYPE_COM_SERIAL:
                        {
                            st.CommPortType = ComPort.COMMPORTTYPE.SERIAL;
                            // Uses the bare name from _comPortList rather than the combo box text.
                            // ClickOK runs ValidateData before closing, and for this case
                            // ValidateData requires SelectedIndex to be 0 or more.
                            st.CommComPortName = _comPortList[serialComboBox.SelectedIndex];
                            break;
                        }

                    case TypeCommunicationPorts.TYPE_COM_USBPRN:
                        {
                            st.CommPortType = ComPort.COMMPORTTYPE.USBPRN;
                            // For a non-editable combo box, Text is the selected item's text, so
                            // the device name is saved exactly as listed.
                            st.UsbPortCompleteName = usbPrnComboBox.Text;
                            break;
                        }

                    case TypeCommunicationPorts.TYPE_COM_ETH:
                        {
                            st.CommPortType = ComPort.COMMPORTTYPE.ETHERNET;
                            // The address comes from the editable combo box text, so a typed
                            // address, a listed one or one set by ClickEthLocator is taken as it
                            // stands.
                            st.EthPortIPAddress = ethComboBox.Text;
                            int port;
                            // If the port text isn't a whole number, for example "91a", TryParse
                            // fails and EthPortIPPort stays as the new object set it.
                            if (int.TryParse(ethPortTextBox.Text,out port))
                            {
                                st.EthPortIPPort = port;
                            }

                            break;
                        }

                    case TypeCommunicationPorts.TYPE_COM_USBHID:
                        {
                            st.CommPortType = ComPort.COMMPORTTYPE.USBHID;
                            st.UsbPortCompleteName = hidComboBox.Text;
                            break;
                        }

                    case TypeCommunicationPorts.TYPE_COM_USBSCANNER:
                        {
                            st.CommPortType = ComPort.COMMPORTTYPE.USBSCANNER;
                            st.UsbPortCompleteName = scannerComboBox.Text;
                            break;
                        }
                }

                return st;
            }
        }

        /// <summary>
        /// Read-only view of _tcp; ValidateData and CurrentSettings switch on it to find the active
        /// section.
        /// </summary>
        public TypeCommunicationPorts CurrentTypeCommunicationPorts { get { return _tcp; }}

        /// <summary>
        /// Takes the saved settings. The application's main window becomes the owner, so the dialog
        /// stays above it.
        /// </summary>
        public ComunicationWindow(CommPortSettings settings)
            : base()
        {
            this.Owner = Application.Current.MainWindow;
            // Named controls exist only after InitializeComponent, so everything that touches them
            // comes after this call.
            InitializeComponent();
            this.Icon = IconManager.GetIcon();

			// for this window
			_CommPortSettings = settings;
			// The serial and USB printer lists are always filled here. The Ethernet list is not,
			// so it stays empty until ClickEthPort fills it.
			FillCommPort();
            FillDevicesPrinter();
            // Hides the HID section (grid rows 3, 4 and 5) by zeroing their heights and shrinking
            // the window by their old total. The old heights are read first because the shrink
            // needs them after the rows are zeroed. With the layout's heights, 26 + 30 + 8 = 64,
            // so the 430 window becomes 366.
            if (!FeatureFlags.FlagNine)
            {
                var rd0 = mainGrid.RowDefinitions[3].Height;
                var rd1 = mainGrid.RowDefinitions[4].Height;
                var rd2 = mainGrid.RowDefinitions[5].Height;
                mainGrid.RowDefinitions[3].Height = new GridLength(0);
                mainGrid.RowDefinitions[4].Height = new GridLength(0);
                mainGrid.RowDefinitions[5].Height = new GridLength(0);
                this.Height -= rd0.Value + rd1.Value + rd2.Value;
            }
            else
            {
                // HID devices are listed only when the section is visible. With the flag off,
                // hidComboBox stays empty unless ClickUsbPort refills it.
                FillDevicesHID();
            }
            // Collapses the scanner section (rows 6, 7 and 8) the same way. With both sections
            // hidden the window drops by 128, from 430 to 302.
            if (FeatureFlags.FlagTen)
            {
                FillDevicesScanner();
            }
            else
            {
                var rd0 = mainGrid.RowDefinitions[6].Height;
                var rd1 = mainGrid.RowDefinitions[7].Height;
                var rd2 = mainGrid.RowDefinitions[8].Height;
                mainGrid.RowDefinitions[6].Height = new GridLength(0);
                mainGrid.RowDefinitions[7].Height = new GridLength(0);
                mainGrid.RowDefinitions[8].Height = new GridLength(0);
                this.Height -= rd0.Value + rd1.Value + rd2.Value;
            }

            // MainData-Bind
            this.DataContext = _CommPortSettings;
            this.Loaded += this.OnLoaded;


		}

        /// <summary>
        /// Highlights the panel of the saved connection type and selects the list entry equal to
        /// the saved name, falling back to the first entry when nothing matches. With no saved
        /// settings it highlights the USB printer panel and selects the first entry of each list.
        /// </summary>
        void OnLoaded(object sender, RoutedEventArgs rdea)
        {
			int iport;
            GenericFunctions.SetRenderMode(this);
            if (_CommPortSettings != null)
            {
                switch (_CommPortSettings.CommPortType)
                {
					case ComPort.COMMPORTTYPE.SERIAL:
                    {
                        // Highlighting goes through the same handler the mouse uses, so it also
                        // sets _tcp and clears any red border.
                        UpdateUIPanelIndicatorSelection(serialPanel, null);

                        if (serialComboBox.Items.Count > 0)
                        {
                            serialComboBox.SelectedIndex = 0;
                            // Matches against _comPortList rather than the combo box items,
                            // because decorated entries show more text than the saved name. The
                            // return leaves OnLoaded at once, and nothing follows the switch.
                            for (int nPort = 0; nPort < _comPortList.Count; nPort++)
                            {
                                if (_comPortList[nPort] == _CommPortSettings.CommComPortName)
                                {
                                    serialComboBox.SelectedIndex = nPort;
                                    return;
                                }
                            }
                        }

                        break;
                    }

                    // ethernet
                    case ComPort.COMMPORTTYPE.ETHERNET:
                    {
                        UpdateUIPanelIndicatorSelection(ethPanel, null);

                        // The saved address and port go into the controls first. The constructor
                        // doesn't fill the Ethernet list, so at first load Items.Count is 0 and
                        // the text set here stays.
                        this.ethComboBox.Text = _CommPortSettings.EthPortIPAddress;
                        iport = _CommPortSettings.EthPortIPPort;
                        this.ethPortTextBox.Text = iport.ToString();

                        // When the list has entries, setting SelectedIndex on the editable combo
                        // box replaces its text with that item. If the saved address matches no
                        // item, the text ends up as the first item instead of the saved address.
                        if (ethComboBox.Items.Count > 0)
                        {
                            ethComboBox.SelectedIndex = 0;
                            for (int nAdd = 0; nAdd < ethComboBox.Items.Count; nAdd++)
                            {
                                if (ethComboBox.Items[nAdd].ToString() == _CommPortSettings.EthPortIPAddress)
                                {
                                    ethComboBox.SelectedIndex = nAdd;
                                    break;
                                }
                            }
                        }

                        break;
                    }

                    // usbprn
                    case ComPort.COMMPORTTYPE.USBPRN:
                    {
                        UpdateUIPanelIndicatorSelection(usbPrnPanel, null);

                        // Compares by full listed name. If the saved device isn't listed now, the
                        // first device stays selected; with an empty list nothing is selected and
                        // ValidateData returns false.
                        if (usbPrnComboBox.Items.Count > 0)
                        {
                            usbPrnComboBox.SelectedIndex = 0;
                            for (int nAdd = 0; nAdd < usbPrnComboBox.Items.Count; nAdd++)
                            {
                                if (usbPrnComboBox.Items[nAdd].ToString() == _CommPortSettings.UsbPortCompleteName)
                                {
                                    usbPrnComboBox.SelectedIndex = nAdd;
                                    break;
                                }
                            }
                        }
                        break;
                    }

                    // usbhid
                    case ComPort.COMMPORTTYPE.USBHID:
                    {
                        UpdateUIPanelIndicatorSelection(hidPanel, null);

                        // With the HID rows collapsed, hidComboBox is empty, so this branch only
                        // highlights the hidden panel and selects nothing.
                        if (hidComboBox.Items.Count > 0)
                        {
                            hidComboBox.SelectedIndex = 0;
                            for (int nAdd = 0; nAdd < hidComboBox.Items.Count; nAdd++)
                            {
                                if (hidComboBox.Items[nAdd].ToString() == _CommPortSettings.UsbPortCompleteName)
                                {
                                    hidComboBox.SelectedIndex = nAdd;
                                    break;
                                }
                            }
                        }
                        break;
                    }

                    // usbscanner
                    case ComPort.COMMPORTTYPE.USBSCANNER:
                    {
                        UpdateUIPanelIndicatorSelection(scannerPanel, null);

                        // Same lookup as for HID. When FlagTen is off the scanner list is never
                        // filled, so nothing is selected.
                        if (scannerComboBox.Items.Count > 0)
                        {
                            scannerComboBox.SelectedIndex = 0;
                            for (int nAdd = 0; nAdd < scannerComboBox.Items.Count; nAdd++)
                            {
                                if (scannerComboBox.Items[nAdd].ToString() == _CommPortSettings.UsbPortCompleteName)
                                {
                                    scannerComboBox.SelectedIndex = nAdd;
                                    break;
                                }
                            }
                        }
                        break;
                    }
                }
            }
            else
            {
                // No saved settings: the USB printer panel becomes active and every non-empty list
                // shows its first entry.
                UpdateUIPanelIndicatorSelection(usbPrnPanel, null);
                if (serialComboBox.Items.Count > 0) serialComboBox.SelectedIndex = 0;
                if (ethComboBox.Items.Count > 0) ethComboBox.SelectedIndex = 0;
                if (usbPrnComboBox.Items.Count > 0) usbPrnComboBox.SelectedIndex = 0;
                if (hidComboBox.Items.Count > 0) hidComboBox.SelectedIndex = 0;
                if (scannerComboBox.Items.Count > 0) scannerComboBox.SelectedIndex = 0;
            }
        }
        
        /// <summary>
        /// Clears the red outline from every Border placed directly in mainGrid. That covers each
        /// section's list border and the Ethernet port border; borders nested deeper are not
        /// touched.
        /// </summary>
        private void DisablePanelMargins()
        {
            foreach (var border in mainGrid.Children.OfType<Border>())
            {
                border.BorderThickness = new Thickness(0);
            }
        }

        /// <summary>
        /// Checks only the active section and returns true when it has a usable value; otherwise it
        /// outlines the field to fix in red. Earlier outlines are cleared first, so at most one
        /// field is marked at a time.
        /// </summary>
        public bool ValidateData()
        {
            var retValue = false;
            DisablePanelMargins();

            switch(CurrentTypeCommunicationPorts)
            { 
                case TypeCommunicationPorts.TYPE_COM_SERIAL:
                    {
                        // An index of -1 means no entry is selected, which is the state of an
                        // empty list.
                        if (serialComboBox.SelectedIndex >= 0)
                        {
                            retValue = true;
                        }  
                        else
                        {
                            serialBorder.BorderThickness = new Thickness(1);
                        }
                        break;
                    }

                case TypeCommunicationPorts.TYPE_COM_ETH:
                    {
                        // The address is checked before the port, so with both empty only the
                        // address border is outlined. The port is required to be non-empty but not
                        // numeric.
                        if (!string.IsNullOrEmpty(ethComboBox.Text))
                        {
                            if (!string.IsNullOrEmpty(ethPortTextBox.Text))
                            {
                                retValue = true;
                            }
                            else
                            {
                                ethPortBorder.BorderThickness = new Thickness(1);
                            }
                        }
                        else
                        {
                            ethBorder.BorderThickness = new Thickness(1);
                        }
                        break;
                    }

                case TypeCommunicationPorts.TYPE_COM_USBPRN:
                    {
                        if (usbPrnComboBox.SelectedIndex >= 0)
                        {
                            retValue = true;
                        }
                        else
                        {
                            usbPrnBorder.BorderThickness = new Thickness(1);
                        }
                        break;
                    }

                case TypeCommunicationPorts.TYPE_COM_USBHID:
                    {
                        if (hidComboBox.SelectedIndex >= 0)
                        {
                            retValue = true;
                        }
                        else
                        {
                            hidBorder.BorderThickness = new Thickness(1);
                        }
                        break;
                    }

                case TypeCommunicationPorts.TYPE_COM_USBSCANNER:
                    {
                        if (scannerComboBox.SelectedIndex >= 0)
                        {
                            retValue = true;
                        }
                        else
                        {
                            scannerBorder.BorderThickness = new Thickness(1);
                        }
                        break;
                    }
            }

            return retValue;
        }

        /// <summary>
        /// Enables or disables the scanner section's list and labels. The refresh button is hidden
        /// rather than collapsed, so its column keeps its width.
        /// </summary>
        void UpdateScannerSelection(bool b)
        {
            scannerComboBox.IsEnabled = b;
            scannerRefreshButton.Visibility = b ? Visibility.Visible : Visibility.Hidden;
            scannerLabel.IsEnabled = b;
            scannerCaptionLabel.IsEnabled = b;
        }
        
        /// <summary>
        /// Same pattern for the HID section.
        /// </summary>
        void UpdateHidSelection(bool b)
        {
            hidComboBox.IsEnabled = b;
            hidRefreshButton.Visibility = b ? Visibility.Visible : Visibility.Hidden;
            hidLabel.IsEnabled = b;
            hidCaptionLabel.IsEnabled = b;
        }

        /// <summary>
        /// Same pattern for the USB printer section.
        /// </summary>
        void UpdateUsbPrnSelection(bool b)
        {
            usbPrnComboBox.IsEnabled = b;
            usbPrnRefreshButton.Visibility = b ? Visibility.Visible : Visibility.Hidden;
            usbPrnLabel.IsEnabled = b;
            usbPrnCaptionLabel.IsEnabled = b;
        }
        
        /// <summary>
        /// Same pattern for the serial section.
        /// </summary>
        void UpdateSerialSelection(bool b)
        {
            serialComboBox.IsEnabled = b;
            serialRefreshButton.Visibility = b ? Visibility.Visible : Visibility.Hidden;
            serialLabel.IsEnabled = b;
            serialCaptionLabel.IsEnabled = b;
        }

        /// <summary>
        /// The Ethernet section also covers the port text box and its label.
        /// </summary>
        void UpdateEthSelection(bool b)
        {
            ethComboBox.IsEnabled = b;
            ethPortTextBox.IsEnabled = b;
            ethRefreshButton.Visibility = b ? Visibility.Visible : Visibility.Hidden;
            ethLabel.IsEnabled = b;
            ethCaptionLabel.IsEnabled = b;
            ethPortLabel.IsEnabled = b;
        }

        /// <summary>
        /// Every case passes true to all five sections, so selecting any type leaves every section
        /// enabled; this method never disables a section.
        /// </summary>
        private void UpdateCommunicationPorts(TypeCommunicationPorts port)
        {
            switch(port)
            {
                case TypeCommunicationPorts.TYPE_COM_SERIAL:
                {
                    UpdateSerialSelection(true);
                    UpdateEthSelection(true);
                    UpdateUsbPrnSelection(true);
                    UpdateHidSelection(true);
                    UpdateScannerSelection(true);
                    break;
                }

                case TypeCommunicationPorts.TYPE_COM_ETH:
                {
                    UpdateSerialSelection(true);
                    UpdateEthSelection(true);
                    UpdateUsbPrnSelection(true);
                    UpdateHidSelection(true);
                    UpdateScannerSelection(true);
                    
                    break;
                }

                case TypeCommunicationPorts.TYPE_COM_USBPRN:
                {
                    UpdateSerialSelection(true);
                    UpdateEthSelection(true);
                    UpdateUsbPrnSelection(true);
                    UpdateHidSelection(true);
                    UpdateScannerSelection(true);
                    break;
                }

                case TypeCommunicationPorts.TYPE_COM_USBHID:
                {
                    UpdateSerialSelection(true);
                    UpdateEthSelection(true);
                    UpdateUsbPrnSelection(true);
                    UpdateHidSelection(true);
                    UpdateScannerSelection(true);
                    break;
                }

                case TypeCommunicationPorts.TYPE_COM_USBSCANNER:
                {
                    UpdateSerialSelection(true);
                    UpdateEthSelection(true);
                    UpdateUsbPrnSelection(true);
                    UpdateHidSelection(true);
                    UpdateScannerSelection(true);
                    break;
                }
            }
        }

        /// <summary>
        /// Searches for comm port devices, and adds them to a list
        /// </summary>
        private void FillCommPort()
        {
            // The combo box and _comPortList are both rebuilt from scratch so their indexes stay
            // in step after a refresh. A non-empty result ends with the first port selected, which
            // replaces any earlier choice.
            serialComboBox.Items.Clear();
            _comPortList = new List<string>();
            var tempList = CommLayer.EnumComPorts();
            
            if (tempList != null)
            {
                if (tempList.Count > 0)
                {
                    foreach (var item in tempList)
                    {
                        // Entries without the "-1 - " marker are used as they stand for both
                        // display and saved name. Entries with it are split at '|': the first part
                        // is stored in _comPortList and shown with the second part in parentheses,
                        // so an entry whose parts are P and D is shown as "P (D)" and stored as
                        // "P". Text after a second '|' is dropped.
                        if (item.IndexOf("-1 - ") == -1)
                        {
                            serialComboBox.Items.Add(item);
                            _comPortList.Add(item);
                        }
                        else
                        {
                            var parts = item.Split(new[] { '|' });
                            serialComboBox.Items.Add(parts[0] + " (" + parts[1] + ")");
                            _comPortList.Add(parts[0]);
                        }
                    }

                    // select first position
                    serialComboBox.SelectedIndex = 0;
                }
            }
        }
        

        /// <summary>
        /// Search for prn USB devices installed in this computer, to fill combobox
        /// </summary>
        private void FillDevicesPrinter()
        {
            // Rebuilds the USB printer list. A null or empty result leaves it empty with no
            // selection; otherwise the first device is selected, replacing any previous choice.
            usbPrnComboBox.Items.Clear();
            var tempList = CommLayer.EnumUsbPRNDevices();

            if (tempList != null)
            {
                if (tempList.Count > 0)
                {
                    foreach (var item in tempList)
                    {
                        usbPrnComboBox.Items.Add(item);
                    }
                    usbPrnComboBox.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Search for HID USB devices installed in this computer, to fill combobox
        /// </summary>
        private void FillDevicesHID()
        {
            // Same rebuild for HID devices.
            hidComboBox.Items.Clear();
            List<string> tempList = CommLayer.EnumUsbHIDDevices();

            if (tempList != null)
            {
                if (tempList.Count > 0)
                {
                    foreach (var item in tempList)
                    {
                        hidComboBox.Items.Add(item);
                    }
                    hidComboBox.SelectedIndex = 0;
                }
            }
            
        }

        /// <summary>
        /// Search for scanner devices installed in this computer, to fill combobox
        /// </summary>
        private void FillDevicesScanner()
        {
            // Same rebuild for scanner devices.
            scannerComboBox.Items.Clear();
            var tempList = CommLayer.EnumUsbSCANNERDevices();

            if (tempList != null)
            {
                if (tempList.Count > 0)
                {
                    foreach (var item in tempList)
                    {
                        scannerComboBox.Items.Add(item);
                    }
                    scannerComboBox.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Search for eth devices installed in this computer, to fill combobox
        /// </summary>
        private void FillDevicesEth(int port, int timeout)
        {
            // The list is cleared before the search. If the search throws, the exception is
            // swallowed, tempList keeps the empty list created above, and the combo box ends up
            // empty.
            ethComboBox.Items.Clear();
            var tempList = new List<string>();
            try
            {
                tempList = CommLayer.EnumEthDevices(port, timeout);
            }
            catch (Exception)
            {
            }
            if (tempList != null)
            {
                if (tempList.Count > 0)
                {
                    foreach (var item in tempList)
                    {
                        var ipport = item.Split(new[] { ':' });
                        string name = item;
                        if (ipport[2].Length >= 4)
                        {
                            int index = item.IndexOf(ipport[2], StringComparison.Ordinal);
                            name = ipport[0] + " (" + item.Substring(index);
                        }
                        else
                        {
                            name = ipport[0];
                        }
                        ethComboBox.Items.Add(name);
                    }

                    // After the first entry is selected, OnWaitingEthDevices cuts the text at its
                    // first ':' so no port suffix stays in the address box.
                    ethComboBox.SelectedIndex = 0;
                    OnWaitingEthDevices(null, null);
                }
            }
        }

		/// <summary>
		/// Event handler for the StandardButton OK
		/// </summary>
		/// <param name="b"></param>
		/// <param name="c"></param>
		void ClickOK(object b, RoutedEventArgs c)
		{
            // The dialog closes only when the active section validates; otherwise it stays open
            // with the field outlined. Setting DialogResult works only for a window opened with
            // ShowDialog, and it ends the modal loop.
            if (ValidateData())
            {
                DialogResult=true;
                this.Close();
            }
		}

		/// <summary>
		/// Event handler for the StandardButton Cancel
		/// </summary>
		/// <param name="b"></param>
		/// <param name="c"></param>
		void ClickCancel(object b, RoutedEventArgs c)
		{
		}

        void ClickSerialPort(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Refreshing the list resets the serial selection to the first port before the panel
            // is highlighted.
            FillCommPort();
            UpdateUIPanelIndicatorSelection(serialPanel, null);
        }

        void ClickUsbPort(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Refreshes the HID list; ClickUsbPort2 handles the USB printer list.
            FillDevicesHID();
            UpdateUIPanelIndicatorSelection(hidPanel, null);
        }

        void ClickUsbPort2(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            FillDevicesPrinter();
            UpdateUIPanelIndicatorSelection(usbPrnPanel, null);
        }

        void ClickScannerPort(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            FillDevicesScanner();
            UpdateUIPanelIndicatorSelection(scannerPanel, null);
        }

        void ClickEthPort(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Passes the port and timeout values through to CommLayer.EnumEthDevices; the search
            // runs synchronously inside the click handler.
            FillDevicesEth(50, 500);
            UpdateUIPanelIndicatorSelection(ethPanel, null);
        }

        void ClickEthLocator(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Opens the locator modally. Only a true DialogResult copies IPSelected into the
            // address box; false or null leaves the box unchanged.
            var locator = new EthLocatorWindow();
            locator.ShowDialog();
            if (locator.DialogResult.HasValue && locator.DialogResult.Value)
            {
                ethComboBox.Text = locator.IPSelected;
            }
        }

        void OnWaitingEthDevices(object sender, EventArgs e)
        {
            string[] ipport = ethComboBox.Text.Split(new[] {':'});
            if (ipport.Length > 1)
            {
                ethComboBox.Text = ipport[0];
            }
        }

        /// <summary>
        /// Opening the Ethernet list or focusing either Ethernet field makes Ethernet the active
        /// type, so typing an address is enough to select it.
        /// </summary>
        void OnOpeningEthDevices(object sender, EventArgs e)
        {
            UpdateUIPanelIndicatorSelection(ethPanel, null);
        }

        void EthAddressGotFocus(object sender, RoutedEventArgs e)
        {
            UpdateUIPanelIndicatorSelection(ethPanel, null);
        }

        void EthPortGotFocus(object sender, RoutedEventArgs e)
        {
            UpdateUIPanelIndicatorSelection(ethPanel, null);
        }
        
        /// <summary>
        /// Opening a section's drop-down makes that section active. A mouse press on a combo box
        /// reaches UpdateUIPanelIndicatorSelection with the combo box as sender, which only clears
        /// the red outlines, so these handlers do the selecting.
        /// </summary>
        void OnWaitingSerialDevices(object sender, EventArgs e)
        {
            UpdateUIPanelIndicatorSelection(serialPanel, null);
        }
        
        void OnWaitingHidUsbDevices(object sender, EventArgs e)
        {
            UpdateUIPanelIndicatorSelection(hidPanel, null);
        }

        void OnWaitingScannerDevices(object sender, EventArgs e)
        {
            UpdateUIPanelIndicatorSelection(scannerPanel, null);
        }
        
        void OnWaitingPrintDevices(object sender, EventArgs e)
        {
            UpdateUIPanelIndicatorSelection(usbPrnPanel, null);
        }

        /// <summary>
        /// The active type changes only here. The method clears the validation outlines, and when
        /// the sender is a DockPanel it paints only that panel dark, stores the matching type in
        /// _tcp and refreshes the enabled state. Any other sender, such as a combo box from its
        /// PreviewMouseDown, stops after the outlines are cleared.
        /// </summary>
        void UpdateUIPanelIndicatorSelection(object sender, MouseButtonEventArgs e)
        {
            DisablePanelMargins();

            // Panels are matched by Name below, so the five panels need distinct names. A
            // DockPanel that isn't one of them still gets highlighted but leaves _tcp unchanged.
            var dck = sender as DockPanel;
            if (dck != null)
            {
                // All five panels are reset first so that exactly one stays highlighted.
                serialPanel.Background = Brushes.Transparent;
                ethPanel.Background = Brushes.Transparent;
                usbPrnPanel.Background = Brushes.Transparent;
                hidPanel.Background = Brushes.Transparent;
                scannerPanel.Background = Brushes.Transparent;
                dck.Background = new SolidColorBrush(GenericConst.COLORS_SYSTEMGREYDARK);


                // serial port
                if (dck.Name == serialPanel.Name)
                {
                    _tcp = TypeCommunicationPorts.TYPE_COM_SERIAL;
                    UpdateCommunicationPorts(TypeCommunicationPorts.TYPE_COM_SERIAL);
                }

                // eth port
                else if (dck.Name == ethPanel.Name)
                {
                    _tcp = TypeCommunicationPorts.TYPE_COM_ETH;
                    UpdateCommunicationPorts(TypeCommunicationPorts.TYPE_COM_ETH);
                }

                // usb printer port
                else if (dck.Name == usbPrnPanel.Name)
                {
                    _tcp = TypeCommunicationPorts.TYPE_COM_USBPRN;
                    UpdateCommunicationPorts(TypeCommunicationPorts.TYPE_COM_USBPRN);
                }
              
                // usb hid port
                else if (dck.Name == hidPanel.Name)
                {
                    _tcp = TypeCommunicationPorts.TYPE_COM_USBHID;
                    UpdateCommunicationPorts(TypeCommunicationPorts.TYPE_COM_USBHID);
                }
                
                // usb scanner port
                else if (dck.Name == scannerPanel.Name)
                {
                    _tcp = TypeCommunicationPorts.TYPE_COM_USBSCANNER;
                    UpdateCommunicationPorts(TypeCommunicationPorts.TYPE_COM_USBSCANNER);
                }
            }
        }
        #endregion
	}
}
