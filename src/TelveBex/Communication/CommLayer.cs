/*
 * Wraps a single printer port for sending commands and reading replies. Static methods list USB,
 * serial and network devices; an instance opens one port of a chosen type, sends bytes and reads
 * replies. Open builds the port object through InitCommunication, scales the read timeout by port
 * type, waits out the serial gap recorded by Close, opens through a per-type helper and then sets
 * the base timeouts. ReOpen replays the last saved Open arguments. Read and Write go through
 * ReadData and WriteData, and the framed readers and HandshakeCommunication build on them. Every
 * instance method shares rxCom, which is null before the first Open and after Close, so Open must
 * come first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using TelveBex.CommunicationPorts;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using PrinterUpgrade;
using XamlGeneratedNamespace;

namespace TelveBex.Communication
{
    /// <summary>
    /// Holds one port object at a time in rxCom, together with the arguments of the last saved
    /// Open, so ReOpen can rebuild the same connection. No field is locked, and every call runs on
    /// the caller's thread; several of them sleep.
    /// </summary>
    public sealed class CommLayer
    {
        /// <summary>
        /// Error codes carried by PridaRixException. Open throws CREATECOMMPORT when no port object
        /// can be made for the type, INITCOMMPORT when the open helper returns FAILURE and
        /// COMMPORTBUSY when it returns FAILURE_PORTBUSY. Write, the chunked Write and WriteReadI0
        /// throw WRITE.
        /// </summary>
        public enum PridaRixError
        {
            PRIDARIXERR_NO,
            PRIDARIXERR_SIGN,
            PRIDARIXERR_CREATECOMMPORT,
            PRIDARIXERR_INITCOMMPORT,
            PRIDARIXERR_OPEN,
            PRIDARIXERR_SETTTIMEOUT,
            PRIDARIXERR_READ,
            PRIDARIXERR_WRITE,
            PRIDARIXERR_PACKETSIZE,
            PRIDARIXERR_UNSUPPORTEDPORT,
            PRIDARIXERR_COMMPORTBUSY
        }

        /// <summary>
        /// Result codes of the private helpers. Each helper maps whatever the port object returns
        /// onto these three values, and WriteData collapses every non-zero port result to FAILURE.
        /// </summary>
        public const int SUCCESS = 0;
        public const int FAILURE = -1;
        public const int FAILURE_PORTBUSY = -2;

        public const int DEF_RTIMEOUT_INIT = 300;
        public const int DEF_RTIMEOUT_READ = 700;
        public const int DEF_RTIMEOUT_WRITE = 10;

        /// <summary>
        /// Read timeout multipliers applied by Open. A caller value of 700 ms becomes 1400 ms on
        /// Ethernet and 2100 ms on serial, and stays 700 ms on the three USB types. Any other type
        /// keeps the value unchanged.
        /// </summary>
        public const int TIMEOUT_MULT_ETH = 2;
        public const int TIMEOUT_MULT_USB = 1;
        public const int TIMEOUT_MULT_COM = 3;

        /// <summary>
        /// Open keeps at least this gap between Close and the next open of a virtual serial port.
        /// If Close ran 500 ms earlier, Open sleeps the remaining 1500 ms.
        /// </summary>
        public const int DEF_TIME_BEETWEEN_OC = 2000;   // COM ports need about 2s between OpenClose.

        public const int MAXBUFFERSIZE = 5120;

        /// <summary>
        /// Retry limits. The first counts whole passes in ReadGenesysData and in the untimed
        /// ReadProtocollData, the second counts Ethernet open attempts and the third counts GSI
        /// query rounds in HandshakeCommunication.
        /// </summary>
        public const int MANNUMRETRYREAD = 3;
        public const int MANNUMRETRYOPENETH = 3;
        public const int MANNUMRETRYGSI = 5;

        /// <summary>
        /// Type of the current connection. Open sets it before the port object is built, so a
        /// failed Open still leaves the new type here. GetPortInfo_* use it to choose how to cast
        /// rxCom.
        /// </summary>
        private CommunicationPorts.ComPort.COMMPORTTYPE m_cDeviceType;
        private CommunicationPorts.ComPort rxCom;
        /// <summary>
        /// Time of the last Close. Only Close sets it, and Open clears it after honouring the
        /// serial gap, so the ClosePort calls made inside Open and ReOpen start no gap.
        /// </summary>
        private DateTime? m_lastOpenClose;

        //Temp parameters to reopen port
        private CommunicationPorts.ComPort.COMMPORTTYPE m_bckOpenDeviceType;
        /// <summary>
        /// Open writes the backup fields only when SavePortInfo is true; ReOpen and the copy
        /// constructor read them. The flow control and the scaled read timeout for reopening are
        /// kept in m_eTimeouts.
        /// </summary>
        private string m_bckOpenPortName;
        private int m_bckOpenBaudRate;
        /// <summary>
        /// Only stored and returned through AdditionalPortData. Both constructors reset it to null,
        /// and the copy constructor does not take it from the source.
        /// </summary>
        private string m_str_add_port_data;
        private bool m_bIsAnLpt;
        /// <summary>
        /// Shared timeout record. FirstCount is the base read timeout applied after each Open.
        /// SecondCount is the saved flow control and ThirdCount the saved read timeout before its
        /// type multiplier; ReOpen reuses both.
        /// </summary>
        private ConsoleManager.Counters m_eTimeouts;


        public string AdditionalPortData
        {
            get { return m_str_add_port_data; }
            set { m_str_add_port_data = value; }
        }

        /// <summary>
        /// Backed by m_bIsAnLpt. When true, Open saves its arguments for ReOpen; both constructors
        /// start it as true.
        /// </summary>
        public bool SavePortInfo
        {
            get { return m_bIsAnLpt; }
            set { m_bIsAnLpt = value; }
        }


        public CommLayer()
        {
            this.m_eTimeouts = new ConsoleManager.Counters();
            m_cDeviceType = CommunicationPorts.ComPort.COMMPORTTYPE.NONE;
            m_lastOpenClose = null;
            AdditionalPortData = null;
            SavePortInfo = true;
        }

        /// <summary>
        /// Copies only the reopen settings from src. The new instance has no port object, type
        /// NONE, no last close time and a fresh FirstCount. Calling ReOpen on it rebuilds the
        /// connection that src last saved.
        /// </summary>
        public CommLayer(CommLayer src)
        {
            this.m_eTimeouts = new ConsoleManager.Counters();
            m_cDeviceType = CommunicationPorts.ComPort.COMMPORTTYPE.NONE;
            m_lastOpenClose = null;

            m_bckOpenDeviceType = src.m_bckOpenDeviceType;
            m_bckOpenPortName = src.m_bckOpenPortName;
            m_bckOpenBaudRate = src.m_bckOpenBaudRate;
            m_eTimeouts.SecondCount = src.m_eTimeouts.SecondCount;
            m_eTimeouts.ThirdCount = src.m_eTimeouts.ThirdCount;

            AdditionalPortData = null;
            SavePortInfo = true;
        }


        #region Basic Functions
        /// <summary>
        /// Returns null before the first Open and after Close, because ClosePort clears rxCom.
        /// </summary>
        public CommunicationPorts.ComPort GetComPort()
        {
            return rxCom;
        }
        /// <summary>
        /// Reads rxCom directly, so it throws NullReferenceException when no port object exists.
        /// </summary>
        public bool IsVirtualPort()
        {
            return rxCom.IsVirtualPort;
        }


        /// <summary>
        /// Returns null unless the current type is ETHERNET; the value comes from the EthernetPort
        /// object that InitCommunication built for that type.
        /// </summary>
        public System.Object GetPortInfo_Ethernet_Ip()
        {
            if (m_cDeviceType == CommunicationPorts.ComPort.COMMPORTTYPE.ETHERNET)
            {
                return (rxCom as EthernetPort).IpAddress;
            }
            return null;
        }

        public System.Object GetPortInfo_Ethernet_Port()
        {
            if (m_cDeviceType == CommunicationPorts.ComPort.COMMPORTTYPE.ETHERNET)
            {
                return (rxCom as EthernetPort).Port;
            }
            return null;
        }

        /// <summary>
        /// Each USB type has its own port class, so the cast follows m_cDeviceType. SERIAL,
        /// ETHERNET and NONE give null.
        /// </summary>
        public System.Object GetPortInfo_USB_Location()
        {
            if (m_cDeviceType == CommunicationPorts.ComPort.COMMPORTTYPE.USBHID)
            {
                return (rxCom as SetupTypes).m_deviceInfo.m_strBusLocation;
            }
            else if (m_cDeviceType == CommunicationPorts.ComPort.COMMPORTTYPE.USBPRN)
            {
                return (rxCom as UsbPrnPort).m_deviceInfo.m_strBusLocation;
            }
            else if (m_cDeviceType == CommunicationPorts.ComPort.COMMPORTTYPE.USBSCANNER)
            {
                return (rxCom as UsbScannerPort).m_deviceInfo.m_strBusLocation;
            }
            return null;
        }



        /// <summary>
        /// Lists USB printer-class devices, sorted with the default string comparer. Any exception
        /// from the enumeration is swallowed and yields an empty list, so a failure looks the same
        /// as finding no devices.
        /// </summary>
        public static List<string> EnumUsbPRNDevices()
        {
            int i = 0;
            List<string> list_sAux = new List<string>();
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(5, 782118356, null, typeof(PrinterUpgrader2.FirmwareVersionInfo)));
            try { list_sAux = UsbPrnPort.EnumDevices(); } catch (Exception) { };
            for (i = 0; i < list_sAux.Count(); i++)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeLiteral(null, 0, 1553390202), list_sAux[i]));
            }
            list_sAux.Sort();
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(7, 'Æ', 13, 1812918827));
            return list_sAux;
        }

        /// <summary>
        /// Same pattern as EnumUsbPRNDevices, for HID devices: enumeration errors become an empty
        /// list, each entry is logged, and the result is sorted.
        /// </summary>
        public static List<string> EnumUsbHIDDevices()
        {
            int i = 0;
            List<string> list_sAux = new List<string>();
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(4, 782118357, null, typeof(PSWHeaderLogos)));
            try { list_sAux = SetupTypes.EnumDevices(); } catch (Exception) { };
            for (i = 0; i < list_sAux.Count(); i++)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeString(null, 7, 40858606, null), list_sAux[i]));
            }
            list_sAux.Sort();
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(7, '\u0083', 10, 1812918827));
            return list_sAux;
        }

        /// <summary>
        /// Same pattern for scanner devices: errors give an empty list, and the result is sorted
        /// before return.
        /// </summary>
        public static List<string> EnumUsbSCANNERDevices()
        {
            int i = 0;
            List<string> list_sAux = new List<string>();
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(3, 782118354, null, typeof(SetupTypes.DeviceEntry)));
            try { list_sAux = UsbScannerPort.EnumDevices(); } catch (Exception) { };
            for (i = 0; i < list_sAux.Count(); i++)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextWide(689610301, 7, 8L), list_sAux[i]));
            }
            list_sAux.Sort();
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(4, '%', 14, 1812918824));
            return list_sAux;
        }

        /// <summary>
        /// Builds serial port names in enumeration order, without sorting. Entries flagged
        /// Succeeded are logged and left out. Entries with a Detail are listed as Message, a
        /// separator and Detail, and the rest as Message alone. Enumeration errors give an empty
        /// list.
        /// </summary>
        public static List<string> EnumComPorts()
        {
            int i = 0;
            List<string> list_sAux = new List<string>();
            List<StatusSnapshot> list_sAux_Data = new List<StatusSnapshot>();

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(8, 782118361, null, typeof(TelveBex.Views.StatusItemPanel.UiElementInfo)));
            try { list_sAux_Data = BitSourceType.EnumPorts(); } catch (Exception) { };

            for (i = 0; i < list_sAux_Data.Count(); i++)
            {
                if (list_sAux_Data[i].Succeeded)
                { //Busy. Not a real port!
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(BlackmarkAutosetTag.DecryptString(14L, 1070620010, 6, 12), list_sAux_Data[i].Message, list_sAux_Data[i].Detail));
                }
                else if (list_sAux_Data[i].Detail != null)
                {
                    // The listed text is Message, a fixed separator and Detail, so it differs from
                    // the bare Message kept for entries without Detail.
                    list_sAux.Add(list_sAux_Data[i].Message + SetDateTimeTag.DecodeNameString(3, 782117836, null, typeof(TelveBex.Models.StatusItems.StatusWayPorts)) + list_sAux_Data[i].Detail);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextWide(689610256, 1, 13L), list_sAux_Data[i].Message));
                }
                else
                {
                    list_sAux.Add(list_sAux_Data[i].Message);
                    // FeatureFlags.FlagThree only picks which log text is written; the entry has
                    // already been added either way.
                    if (FeatureFlags.FlagThree)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextWide(689610256, 1, 13L), list_sAux_Data[i].Message));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(GeneratedInternalTypeHelper.DecodeString(8, 1734059373, null), list_sAux_Data[i].Message));
                    }
                }
            }
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(0, '\u001B', 15, 1812918828));
            return list_sAux;
        }

        /// <summary>
        /// Discovers network devices over UDP within the given wait times and returns their names
        /// sorted. Exceptions give an empty list.
        /// </summary>
        public static List<string> EnumEthDevices(int minTimeoutToSearch, int searchTime)
        {
            int i = 0;
            List<string> list_sAux = new List<string>();
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(5, 782118356, null, typeof(BitSourceType.PortEntry)));
            try { list_sAux = EthernetPort.DiscoverUdpDevices(minTimeoutToSearch, searchTime); } catch (Exception) { };
            for (i = 0; i < list_sAux.Count(); i++)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextWide(689610258, 8, 13L), list_sAux[i]));
            }
            list_sAux.Sort();
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(6, 'ß', minTimeoutToSearch, 1812918826));
            return list_sAux;
        }

        /// <summary>
        /// Returns discovered network printers as EhernetPrinterData records in discovery order,
        /// without sorting. Exceptions give an empty list.
        /// </summary>
        public static List<EhernetPrinterData> EnumEthDevicesEPD(int minTimeoutToSearch, int searchTime)
        {
            int i = 0;
            List<EhernetPrinterData> list_sAux = new List<EhernetPrinterData>();
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(4, 782118357, null, typeof(TelveBex.Views.UIToolsOpButtonMinus)));
            try { list_sAux = EthernetPort.DiscoverEthernetPrinters(minTimeoutToSearch, searchTime); } catch (Exception) { };
            for (i = 0; i < list_sAux.Count(); i++)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextWide(689610266, 0, 1L), list_sAux[i]));
            }
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(1, 'ì', minTimeoutToSearch, 1812918829));
            return list_sAux;
        }

        /// <summary>
        /// Passes the new network settings for the device matched by IP and MAC to
        /// EthernetPort.TryMatchDevice and returns its result, or null when that call throws.
        /// </summary>
        public static System.Object SaveEthDevData(string strIPDestination, string strMACDestination, bool bDataDHCP, string strDataIP, string strDataSubnet, string strDataGataway, string strDataPrinterName)
        {
            System.Object oRet = null;
            try { oRet = EthernetPort.TryMatchDevice(strIPDestination, strMACDestination, bDataDHCP, strDataIP, strDataSubnet, strDataGataway, strDataPrinterName); } catch (Exception) { };
            return oRet;
        }

        /// <summary>
        /// Opens as a printer: the USB printer path receives bIsAPrinter = true.
        /// </summary>
        public void Open(CommunicationPorts.ComPort.COMMPORTTYPE _cDeviceType, string _strportName, int _iBaudrate, int _iFlowControl, int _lReadTimeout)
        {
            Open(_cDeviceType, _strportName, _iBaudrate, _iFlowControl, _lReadTimeout, true);
        }

        /// <summary>
        /// Throws PridaRixException on any open failure. On success rxCom is open, with write
        /// timeout 0 and read timeout FirstCount.
        /// </summary>
        public void Open(CommunicationPorts.ComPort.COMMPORTTYPE _cDeviceType, string _strportName, int _iBaudrate, int _iFlowControl, int _lReadTimeout, bool bIsAPrinter)
        {
            int iRet = 0;
            int lReadTimeout;
            double timeToWait = 0;
            int iPos, iNextPos;
            string strPortPath, strBusLocation, strPathd2xx;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(3, 782118354, null, typeof(TelveBex.Views.UiToolsSControl)));

            // Closes the previous port without setting m_lastOpenClose, so replacing a port here
            // starts no serial gap.
            if (rxCom != null)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, ConsoleManager.DecodeTextObject(1145122542, null, 0));
                ClosePort();
            }

            //Because we receive timeout without any multiple
            lReadTimeout = _lReadTimeout;
            // Scales the caller's timeout by port type before it is saved or applied; NONE and
            // unknown types keep it unchanged.
            if (_cDeviceType == CommunicationPorts.ComPort.COMMPORTTYPE.ETHERNET)
            {
                lReadTimeout *= TIMEOUT_MULT_ETH;
            }
            else if (_cDeviceType == CommunicationPorts.ComPort.COMMPORTTYPE.SERIAL)
            {
                lReadTimeout *= TIMEOUT_MULT_COM;
            }
            else if (_cDeviceType == CommunicationPorts.ComPort.COMMPORTTYPE.USBHID)
            {
                lReadTimeout *= TIMEOUT_MULT_USB;
            }
            else if (_cDeviceType == CommunicationPorts.ComPort.COMMPORTTYPE.USBPRN)
            {
                lReadTimeout *= TIMEOUT_MULT_USB;
            }
            else if (_cDeviceType == CommunicationPorts.ComPort.COMMPORTTYPE.USBSCANNER)
            {
                lReadTimeout *= TIMEOUT_MULT_USB;
            }

            // With SavePortInfo off, ReOpen keeps using the arguments of the last Open that saved
            // them. The saved timeout is the caller's unscaled value, as ReOpen passes it back
            // through this method.
            if (SavePortInfo)
            {
                //Store port parameters to reopen the port later
                m_bckOpenDeviceType = _cDeviceType;
                m_bckOpenPortName = _strportName;
                m_bckOpenBaudRate = _iBaudrate;
                m_eTimeouts.SecondCount = _iFlowControl;
                m_eTimeouts.ThirdCount = _lReadTimeout;
            }

            m_cDeviceType = _cDeviceType;

            // NONE is rejected before any port object is built, so rxCom stays null.
            if (m_cDeviceType == CommunicationPorts.ComPort.COMMPORTTYPE.NONE)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, CommLayer.PridaRixError.PRIDARIXERR_CREATECOMMPORT.ToString());
                throw new PridaRixException(PridaRixError.PRIDARIXERR_CREATECOMMPORT);
            }

            //Create comm layer object
            if ((iRet = this.InitCommunication(m_cDeviceType)) == FAILURE)
            {
                // InitCommunication returns FAILURE only for types outside the five port classes
                // it knows, so this throw covers those values.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, CommLayer.PridaRixError.PRIDARIXERR_CREATECOMMPORT.ToString());
                throw new PridaRixException(PridaRixError.PRIDARIXERR_CREATECOMMPORT);
            }

            //Last wait between OpenClose, if necessary
            if (m_cDeviceType == CommunicationPorts.ComPort.COMMPORTTYPE.SERIAL && m_lastOpenClose.HasValue == true && BitSourceType.IsVirtualComPort(_strportName))
            {
                // The wait runs only for a virtual serial port with a recorded Close. Example: a
                // Close 500 ms ago gives timeToWait 500, below 2000, so the thread sleeps 1500 ms.
                // A negative span, such as after a clock change, neither sleeps nor clears the
                // time.
                timeToWait = (DateTime.Now - m_lastOpenClose.Value).TotalMilliseconds;

                if (timeToWait > 0)
                {
                    if (timeToWait < DEF_TIME_BEETWEEN_OC)
                    {
                        timeToWait = DEF_TIME_BEETWEEN_OC - timeToWait;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 4, 1108684527), timeToWait));

                        Thread.Sleep((int)timeToWait);
                    }

                    // Clearing the time means one Close delays only the next open.
                    m_lastOpenClose = null;
                }
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeText(1057312654, 4, null), _strportName));
            iRet = OpenSerialPort(_strportName, _iBaudrate, 0, 8, 0, _iFlowControl);

            // Each branch below replaces iRet with the result of its own open helper; SERIAL keeps
            // the result of OpenSerialPort.
            if (m_cDeviceType == CommunicationPorts.ComPort.COMMPORTTYPE.ETHERNET)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(BlackmarkAutosetTag.DecryptString(6L, 1070619972, 8, _iBaudrate), _strportName));
                iRet = OpenEthernetPort(_strportName);
            }
            else if (m_cDeviceType == CommunicationPorts.ComPort.COMMPORTTYPE.USBPRN)
            {
                // USB names hold three fields split by '|': path, bus location and d2xx path. So
                // 'a|b|c' gives 'a', 'b' and 'c', and the last field keeps any further '|'. With
                // fewer than two separators, IndexOf returns -1 and Substring throws
                // ArgumentOutOfRangeException instead of a PridaRixException.
                iPos = 0;
                iNextPos = _strportName.IndexOf('|', iPos);
                strPortPath = _strportName.Substring(iPos, iNextPos - iPos);
                iPos = iNextPos + 1;
                iNextPos = _strportName.IndexOf('|', iPos);
                strBusLocation = _strportName.Substring(iPos, iNextPos - iPos);
                iPos = iNextPos + 1;
                strPathd2xx = _strportName.Substring(iPos);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(BlackmarkAutosetTag.DecryptString(8L, 1070619998, 6, 1), strPortPath, strBusLocation, strPathd2xx));
                iRet = OpenUsbPrnPort(strPortPath, strBusLocation, strPathd2xx, bIsAPrinter);
            }
            else if (m_cDeviceType == CommunicationPorts.ComPort.COMMPORTTYPE.USBHID)
            {
                // Same three-field split as for USB printers; the HID open takes no printer flag.
                iPos = 0;
                iNextPos = _strportName.IndexOf('|', iPos);
                strPortPath = _strportName.Substring(iPos, iNextPos - iPos);
                iPos = iNextPos + 1;
                iNextPos = _strportName.IndexOf('|', iPos);
                strBusLocation = _strportName.Substring(iPos, iNextPos - iPos);
                iPos = iNextPos + 1;
                strPathd2xx = _strportName.Substring(iPos);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(BlackmarkAutosetTag.DecryptString(1L, 1070619909, 8, _lReadTimeout), strPortPath, strBusLocation, strPathd2xx));
                iRet = OpenUsbHidPort(strPortPath, strBusLocation, strPathd2xx);
            }
            else if (m_cDeviceType == CommunicationPorts.ComPort.COMMPORTTYPE.USBSCANNER)
            {
                iPos = 0;
                iNextPos = _strportName.IndexOf('|', iPos);
                strPortPath = _strportName.Substring(iPos, iNextPos - iPos);
                iPos = iNextPos + 1;
                iNextPos = _strportName.IndexOf('|', iPos);
                strBusLocation = _strportName.Substring(iPos, iNextPos - iPos);
                iPos = iNextPos + 1;
                strPathd2xx = _strportName.Substring(iPos);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(BlackmarkAutosetTag.DecryptString(11L, 1070619909, 8, 8), strPortPath, strBusLocation, strPathd2xx));

                // When both the path and the bus location equal fixed values, the scanner port is
                // marked special before it opens, so the flag is already set when OpenUsb runs.
                if (string.Compare(strPortPath, App.DecryptString(0, 'Ò', 0, 1812918997)) == 0 &&
                    strBusLocation.CompareTo(ConsoleManager.DecodeTextWide(689610254, 7, 10L)) == 0)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeNameString(0, 782118361, null, typeof(RecordBase))));
                    (rxCom as UsbScannerPort).IsSpecialScanner = true;
                }
                iRet = OpenUsbScannerPort(strPortPath, strBusLocation, strPathd2xx);
            }

            // The port object stays in rxCom after these throws; the next Open, ReOpen or Close
            // releases it.
            if (iRet == FAILURE)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, CommLayer.PridaRixError.PRIDARIXERR_INITCOMMPORT.ToString());
                throw new PridaRixException(PridaRixError.PRIDARIXERR_INITCOMMPORT);
            }
            if (iRet == FAILURE_PORTBUSY)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, CommLayer.PridaRixError.PRIDARIXERR_COMMPORTBUSY.ToString());
                throw new PridaRixException(PridaRixError.PRIDARIXERR_COMMPORTBUSY);
            }

            //Set base timeouts
            if (lReadTimeout != 0)
            {
                // A zero timeout keeps the FirstCount left from earlier, so opening with 0 reuses
                // the last base read timeout.
                m_eTimeouts.FirstCount = lReadTimeout;
            }
            // The write timeout always starts at 0 here; SetTimeoutWrite can change it later and
            // returns the old value.
            SetPortWriteTimeout(0);
            SetPortReadTimeout(m_eTimeouts.FirstCount);

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(3, 'K', 3, 1812918831));
        }

        /// <summary>
        /// Records the close time that Open uses for the serial gap; the instance can be opened
        /// again afterwards.
        /// </summary>
        public void Close()
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(1, 782118352, null, typeof(BlackmarkAutosetTag)));

            ClosePort();
            m_lastOpenClose = DateTime.Now;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(4, 'ä', 2, 1812918824));
        }

        public CommunicationPorts.ComPort.COMMPORTTYPE GetCommPortType()
        {
            return (m_cDeviceType);
        }

        /// <summary>
        /// Changes only the recorded type, not rxCom, so it affects GetPortInfo_* and
        /// GetCommPortType without reopening anything.
        /// </summary>
        public void SetCommPortType(CommunicationPorts.ComPort.COMMPORTTYPE cType)
        {
            m_cDeviceType = cType;
        }

        /// <summary>
        /// Replaces the name ReOpen will use, without touching the open port or the other saved
        /// settings.
        /// </summary>
        public void ForceSet_BckPortName(string strBckPortName)
        {
            m_bckOpenPortName = strBckPortName;
        }

        /// <summary>
        /// Reopens from the saved arguments through the five-argument Open, so bIsAPrinter is
        /// always true here and no Close time is recorded.
        /// </summary>
        public void ReOpen()
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(3, 782118354, null, typeof(TelveBex.Models.SetupItemTypeList)));
            ClosePort();
            Open(m_bckOpenDeviceType, m_bckOpenPortName, m_bckOpenBaudRate, m_eTimeouts.SecondCount, m_eTimeouts.ThirdCount);
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(2, '÷', 2, 1812918830));
        }

        #endregion Basic Functions

        #region Handshake Functions
        /// <summary>
        /// Runs the handshake without returning printer data.
        /// </summary>
        public bool HandshakeCommunication()
        {
            TelveBex.Models.PrinterData prndata = null;
            return HandshakeCommunication(ref prndata);
        }
        /// <summary>
        /// Queries the GSI value and the firmware release, and copies them into printerData when it
        /// is not null. Returns false on a failed query or a PridaRixException; other exceptions
        /// pass to the caller.
        /// </summary>
        public bool HandshakeCommunication(ref TelveBex.Models.PrinterData printerData)
        {
            int iNumRetry = 0;
            Array bGsiInfo = null;
            ulong iGSI;
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            string printerFWRel;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(5, 782118356, null, typeof(MainWindow.ExportWorkHandler)));

            try
            {
                // Runs up to MANNUMRETRYGSI rounds; each sends CAN and the GSI query and accepts
                // only a one-byte reply. Rounds 0, 2 and 4 first send Cmd_CommandSetESCPOSProt. A
                // 1500 ms sleep follows each failed round except the last, so five failures take
                // about 6 s of sleep before returning false.
                while (true)
                {
                    if ((iNumRetry & 1) == 0)
                    {
                        Write(Commands.Cmd_CommandSetESCPOSProt);
                    }

                    // The receive side is cleared before each query, so the one-byte test applies
                    // to the reply to this round.
                    CleanRX();
                    Write(Commands.Cmd_CommandCAN);
                    Write(Commands.Cmd_CommandGetGSI);
                    bGsiInfo = Read();
                    // A null, empty or multi-byte reply counts as a failed round.
                    if ((bGsiInfo is byte[]))
                    {
                        if (((byte[])bGsiInfo).Count() == 1)
                        {
                            break;
                        }
                    }

                    iNumRetry++;
                    if (iNumRetry >= MANNUMRETRYGSI)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GeneratedInternalTypeHelper.DecodeString(2, 1734059314, null));
                        return false;
                    }
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145122507, null, 7));
                    Thread.Sleep(1500);
                }

                // A 0xFF reply triggers a second query. Its first byte is combined with 256, so a
                // reply of 0x12 gives GSI 0x112, that is 274.
                if (((byte[])bGsiInfo)[0] == 0xFF)
                {
                    Write(Commands.Cmd_CommandCAN);
                    Write(Commands.Cmd_CommandGetGSIFF);
                    bGsiInfo = Read();
                    if (bGsiInfo == null)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057311845, 6, null));
                        return false;
                    }
                    iGSI = (ulong)(256 | ((byte[])bGsiInfo)[0]);
                }
                else
                {
                    iGSI = (ulong)((byte[])bGsiInfo)[0];
                }
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(GeneratedInternalTypeHelper.DecodeString(1, 1734059298, null), iGSI));

                // The firmware release reply is decoded as UTF-8 exactly as received, without
                // trimming.
                Write(Commands.Cmd_CommandCAN);
                Write(Commands.Cmd_CommandGetFWREL);
                bGsiInfo = Read();
                if ((bGsiInfo is byte[]))
                {
                    printerFWRel = encoding.GetString((byte[])bGsiInfo);
                    // printerData is filled only after both queries succeed; on any earlier false
                    // it is left as passed.
                    if (printerData != null)
                    {
                        printerData.PrinterGSI = iGSI;
                        printerData.PrinterFWRel = printerFWRel;
                    }
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(App.DecryptString(1, '\u0018', 5, 1812919545), printerFWRel));
                }
                else
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145122483, null, 4));
                    return false;
                }
            }
            catch (PridaRixException eErrLayer)
            {
                // Port errors thrown by Write during the handshake end here as false, after the
                // error code is logged.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 3, 40859081, null));
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(SetDateTimeTag.DecodeLiteral(null, 3, 1553389748), eErrLayer.CErrorCode));
                return false;
            }
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(8, '\u0099', 0, 1812918820));

            return true;
        }
        #endregion Handshake Functions

        #region Read, Write Functions
        /// <summary>
        /// Returns whatever ReadData gives, even after a failed port read. The failure code only
        /// gates logging, so callers get no exception and must test the result for null or empty.
        /// </summary>
        public byte[] Read()
        {
            int iRet;
            object oRet = null;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(8, 782118361, null, typeof(ToolTag)));

            iRet = SUCCESS;
            oRet = ReadData(ref iRet);
            if (iRet == SUCCESS && oRet is byte[])
            {
                if (((byte[])oRet).Count() != 0)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeString(null, 8, 40858510, null), ((byte[])oRet).Count()));
                }
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(6, '\u0099', 0, 1812918826));

            return (byte[])oRet;
        }

        /// <summary>
        /// Collects bytes until exactly iDataToRead have arrived or iTimeout ms pass. Then returns
        /// the bytes if there are at least iDataToRead, else null.
        /// </summary>
        public byte[] Read(int iDataToRead, int iTimeout)
        {
            int iRet;
            List<byte> listData = new List<byte>();
            System.Object oRet;
            DateTime dtStart;
            DateTime dtNow;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(6, 782118359, null, typeof(BufferHolder)));

            dtStart = DateTime.Now;

            while (true)
            {
                iRet = SUCCESS;
                oRet = null;
                // Port exceptions are swallowed and count as an empty pass. The loop does not
                // sleep, so each pass lasts as long as one port read.
                try { oRet = ReadData(ref iRet); } catch (Exception) { };
                if (iRet == SUCCESS && oRet is byte[] && ((byte[])oRet).Count() != 0)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeString(null, 2, 40858500, null), ((byte[])oRet).Count()));

                    listData.AddRange((byte[])oRet);

                    // The stop test is equality, so overshooting keeps reading. Wanting 4 bytes
                    // and getting chunks of 3 and 2 gives 5, which ends only at the timeout and is
                    // then returned whole.
                    if (listData.Count == iDataToRead)
                    {
                        break;
                    }
                }

                dtNow = DateTime.Now;
                // The limit is checked after every pass, so the call can run past iTimeout by up
                // to one port read.
                if ((dtNow - dtStart).TotalMilliseconds >= iTimeout)
                {
                    break;
                }
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(6, 'm', iTimeout, 1812918826));
            if (listData.Count >= iDataToRead)
            {
                return listData.ToArray();
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextObject(1145122462, null, 1), listData.Count, iDataToRead));
            return null;
        }

        /// <summary>
        /// Reads until at least iLengthWait bytes are gathered, within MANNUMRETRYREAD passes in
        /// total, including passes that brought data. With iLengthWait 10 and chunks of 4, the
        /// third pass brings the total to 12 and all 12 are returned. If the third pass brings
        /// nothing, null is returned.
        /// </summary>
        public byte[] ReadGenesysData(int iLengthWait)
        {
            int iRet;
            int numReadCommandRetry = 0;
            int iStatus = 0;
            List<byte> listData = new List<byte>();
            System.Object oRet;

            while (true)
            {
                iRet = SUCCESS;
                oRet = null;
                // Exceptions are swallowed; a null read adds nothing but still uses up a pass.
                try { oRet = ReadData(ref iRet); } catch (Exception) { };
                if (oRet != null && ((byte[])oRet).Count() != 0)
                {
                    listData.AddRange((byte[])oRet);
                    if (listData.Count >= iLengthWait)
                    {
                        break;
                    }
                }

                numReadCommandRetry++;
                if (numReadCommandRetry >= MANNUMRETRYREAD)
                {
                    iStatus = -1;
                    break;
                }
            }

            if (iStatus == -1)
            {
                return null;
            }

            return listData.ToArray();
        }

        /// <summary>
        /// Reads until the buffer holds a complete reply and returns the whole buffer, including
        /// any bytes before the frame. A reply is complete with DataBytesBegin, then DataBytesEnd,
        /// then ETX in that order, or with any ETX_WAY marker anywhere. Returns null when
        /// MANNUMRETRYREAD counted passes end first.
        /// </summary>
        public byte[] ReadProtocollData()
        {
            int iStatus = 0;
            int posWay1;
            int posWay2, posWay3, posWay4;
            int numReadCommandRetry = 0;
            List<byte> listData = new List<byte>();
            byte[] oRet;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(1, 782118352, null, typeof(BitSourceType.PortSettings)));

            while (true)
            {
                oRet = Read();

                if ((oRet != null) && oRet.Count() != 0)
                {
                    listData.AddRange(oRet);
                    // Each search runs over the whole buffer from position 0, so a frame split
                    // across reads is found once its last part arrives.
                    posWay1 = ManageBuffers.GetBufferPosition(listData.ToArray(), 0, Commands.Cmd_DataBytesBegin);
                    if (posWay1 != -1)
                    {
                        // The end and ETX searches start past the previous marker, so the markers
                        // must appear in order; an ETX before DataBytesEnd does not count.
                        posWay2 = posWay1 + Commands.Cmd_DataBytesBegin.Length;
                        posWay2 = ManageBuffers.GetBufferPosition(listData.ToArray(), posWay2, Commands.Cmd_DataBytesEnd);
                        if (posWay2 != -1)
                        {
                            posWay3 = posWay2 + Commands.Cmd_DataBytesEnd.Length;
                            posWay3 = ManageBuffers.GetBufferPosition(listData.ToArray(), posWay3, Commands.Cmd_ETX);
                            if (posWay3 != -1)
                            {
                                break;
                            }
                        }
                        // While a data block is open (begin marker seen, no end and ETX yet), the
                        // pass goes back to reading without using up a retry, and its bytes are
                        // not searched for ETX_WAY markers.
                        continue;
                    }
                    // With no begin marker, any of the four ETX_WAY
                    // markers ends the read. They are tried in order from WAY1 to WAY4, and only
                    // the first one found matters.
                    posWay4 = ManageBuffers.GetBufferPosition(listData.ToArray(), 0, Commands.Cmd_ETX_WAY1);
                    if (posWay4 == -1)
                    {
                        posWay4 = ManageBuffers.GetBufferPosition(listData.ToArray(), 0, Commands.Cmd_ETX_WAY2);
                    }
                    if (posWay4 == -1)
                    {
                        posWay4 = ManageBuffers.GetBufferPosition(listData.ToArray(), 0, Commands.Cmd_ETX_WAY3);
                    }
                    if (posWay4 == -1)
                    {
                        posWay4 = ManageBuffers.GetBufferPosition(listData.ToArray(), 0, Commands.Cmd_ETX_WAY4);
                    }
                    if (posWay4 != -1)
                    {
                        break;
                    }
                }

                // Passes with no data, or with data but no complete frame, each count as one
                // retry.
                numReadCommandRetry++;
                if (numReadCommandRetry >= MANNUMRETRYREAD)
                {
                    iStatus = -1;
                    break;
                }
            }

            if (iStatus == -1)
            {
                return null;
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(1, 'v', 9, 1812918829));
            return (listData.ToArray());
        }

        /// <summary>
        /// Same framing as the untimed overload, but bounded by imaxtimeoutms from the start
        /// instead of a pass count.
        /// </summary>
        public byte[] ReadProtocollData(int imaxtimeoutms)
        {
            int iStatus = 0;
            int posWay1;
            int posWay2, posWay3, posWay4;
            DateTime dtStart;
            DateTime dtNow;
            List<byte> listData = new List<byte>();
            byte[] oRet;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(7, 782118358, null, typeof(CommFeaturesData)));

            dtStart = DateTime.Now;

            while (true)
            {
                oRet = Read();

                if ((oRet is byte[]) && oRet.Count() != 0)
                {
                    listData.AddRange(oRet);
                    posWay1 = ManageBuffers.GetBufferPosition(listData.ToArray(), 0, Commands.Cmd_DataBytesBegin);
                    if (posWay1 != -1)
                    {
                        posWay2 = posWay1 + Commands.Cmd_DataBytesBegin.Length;
                        posWay2 = ManageBuffers.GetBufferPosition(listData.ToArray(), posWay2, Commands.Cmd_DataBytesEnd);
                        if (posWay2 != -1)
                        {
                            posWay3 = posWay2 + Commands.Cmd_DataBytesEnd.Length;
                            posWay3 = ManageBuffers.GetBufferPosition(listData.ToArray(), posWay3, Commands.Cmd_ETX);
                            if (posWay3 != -1)
                            {
                                break;
                            }
                        }
                        // Here the continue covers every buffer that has a begin marker, complete
                        // or not, and skips the time check for that pass. The limit is tested only
                        // on passes with no data or no begin marker. A begin marker also skips the
                        // ETX_WAY search in this overload.
                        continue;
                    }
                    posWay4 = ManageBuffers.GetBufferPosition(listData.ToArray(), 0, Commands.Cmd_ETX_WAY1);
                    if (posWay4 == -1)
                    {
                        posWay4 = ManageBuffers.GetBufferPosition(listData.ToArray(), 0, Commands.Cmd_ETX_WAY2);
                    }
                    if (posWay4 == -1)
                    {
                        posWay4 = ManageBuffers.GetBufferPosition(listData.ToArray(), 0, Commands.Cmd_ETX_WAY3);
                    }
                    if (posWay4 == -1)
                    {
                        posWay4 = ManageBuffers.GetBufferPosition(listData.ToArray(), 0, Commands.Cmd_ETX_WAY4);
                    }
                    if (posWay4 != -1)
                    {
                        break;
                    }
                }

                // Returns null when the limit passes before a frame completes; bytes already
                // gathered are dropped.
                dtNow = DateTime.Now;
                if ((dtNow - dtStart).TotalMilliseconds >= imaxtimeoutms)
                {
                    iStatus = -1;
                    break;
                }
            }

            if (iStatus == -1)
            {
                return null;
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(6, '¸', 13, 1812918826));
            return (listData.ToArray());
        }

        /// <summary>
        /// Same as the timed overload, but when the reply ends with an ETX_WAY marker it also
        /// reports in iPosStart where the frame begins. The Begin/End/ETX path returns without
        /// setting iPosStart, so the caller's value is kept.
        /// </summary>
        public byte[] ReadProtocollData(int imaxtimeoutms, ref int iPosStart)
        {
            int iStatus = 0;
            int posWay1;
            int posWay2, posWay3, posWay4;
            DateTime dtStart;
            DateTime dtNow;
            List<byte> listData = new List<byte>();
            byte[] oRet;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(8, 782118361, null, typeof(TelveBex.Views.UIToolsButton.ToolKind)));

            dtStart = DateTime.Now;

            while (true)
            {
                oRet = Read();

                if ((oRet != null) && oRet.Count() != 0)
                {
                    listData.AddRange(oRet);
                    posWay1 = ManageBuffers.GetBufferPosition(listData.ToArray(), 0, Commands.Cmd_DataBytesBegin);
                    if (posWay1 != -1)
                    {
                        posWay2 = posWay1 + Commands.Cmd_DataBytesBegin.Length;
                        posWay2 = ManageBuffers.GetBufferPosition(listData.ToArray(), posWay2, Commands.Cmd_DataBytesEnd);
                        if (posWay2 != -1)
                        {
                            posWay3 = posWay2 + Commands.Cmd_DataBytesEnd.Length;
                            posWay3 = ManageBuffers.GetBufferPosition(listData.ToArray(), posWay3, Commands.Cmd_ETX);
                            if (posWay3 != -1)
                            {
                                break;
                            }
                        }
                        continue;
                    }
                    posWay4 = ManageBuffers.GetBufferPosition(listData.ToArray(), 0, Commands.Cmd_ETX_WAY1);
                    if (posWay4 == -1)
                    {
                        posWay4 = ManageBuffers.GetBufferPosition(listData.ToArray(), 0, Commands.Cmd_ETX_WAY2);
                    }
                    if (posWay4 == -1)
                    {
                        posWay4 = ManageBuffers.GetBufferPosition(listData.ToArray(), 0, Commands.Cmd_ETX_WAY3);
                    }
                    if (posWay4 == -1)
                    {
                        posWay4 = ManageBuffers.GetBufferPosition(listData.ToArray(), 0, Commands.Cmd_ETX_WAY4);
                    }
                    if (posWay4 != -1)
                    {
                        // Searches backward from the ETX_WAY position for the first byte of
                        // Cmd_STX. With that byte at 3 and the marker at 10, iPosStart becomes 3.
                        // Only that one byte is matched.
                        iPosStart = Array.LastIndexOf(listData.ToArray(), Commands.Cmd_STX[0], posWay4);
                        if (iPosStart != -1)
                        {
                            break;
                        }
                        // Without an STX byte at or before the marker, the pass goes back to
                        // reading and skips the time check, as in the begin-marker case.
                        continue;
                    }
                }

                dtNow = DateTime.Now;
                if ((dtNow - dtStart).TotalMilliseconds >= imaxtimeoutms)
                {
                    iStatus = -1;
                    break;
                }
            }

            if (iStatus == -1)
            {
                return null;
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(1, '2', imaxtimeoutms, 1812918829));
            return (listData.ToArray());
        }

        /// <summary>
        /// Sends through the port's second interface and returns the reply. Throws PRIDARIXERR_WRITE
        /// before sending when the port lacks that interface, and also when the exchange reports a
        /// failure.
        /// </summary>
        public byte[] WriteReadI0(byte[] bTxBuffer)
        {
            int iRet = SUCCESS;
            byte[] oRet = null;

            if (rxCom.SupportSecondInterface == false)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057311856, 7, null));
                throw (new PridaRixException(PridaRixError.PRIDARIXERR_WRITE));
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(7, 782118358, null, typeof(UploadSptFileTag)));
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 7, 1108684417), bTxBuffer.Count()));

            oRet = WriteReadData(bTxBuffer, ref iRet);
            if (iRet != SUCCESS)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextWide(689610249, 7, 2L), CommLayer.PridaRixError.PRIDARIXERR_WRITE.ToString(), iRet));
                throw (new PridaRixException(PridaRixError.PRIDARIXERR_WRITE));
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(6, '¨', 8, 1812918826));

            return oRet;
        }

        /// <summary>
        /// Sends the buffer in one port write and throws PRIDARIXERR_WRITE on any failure code.
        /// </summary>
        public void Write(byte[] bTxBuffer)
        {
            int iRet = SUCCESS;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(3, 782118354, null, typeof(TelveBex.Models.SetupItemTypeCheckboxes)));
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 7, 1108684417), bTxBuffer.Count()));

            if ((iRet = WriteData(bTxBuffer)) != SUCCESS)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextWide(689610252, 2, 0L), CommLayer.PridaRixError.PRIDARIXERR_WRITE.ToString(), iRet));
                throw (new PridaRixException(PridaRixError.PRIDARIXERR_WRITE));
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(1, 'U', 11, 1812918829));
        }

        /// <summary>
        /// Sends bTxBuffer in slices of iPacketSize, pausing iSleep ms after each, with a temporary
        /// write packet size. Example: 5000 bytes with iPacketSize 2048 go out as 2048, 2048 and
        /// 904, with three pauses. iPacketSize must be positive for the loop to advance. An empty
        /// buffer sends one empty slice.
        /// </summary>
        public void Write(byte[] bTxBuffer, int iSleep, int iPacketSize)
        {
            int iRet = SUCCESS;
            int cWritePacket = 0, cReadPacket = 0, lSentBytes = 0, iSentBytes = 0;
            byte[] bSentBuffer;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(2, 782118355, null, typeof(PacketInfo)));

            // The current read and write packet sizes are saved first and restored both on success
            // and before the throw. A failed send therefore leaves the port's packet sizes as they
            // were.
            GetWPacketSize(ref cWritePacket);
            GetRPacketSize(ref cReadPacket);
            SetWPacketSize(iPacketSize);

            while (true)
            {
                if ((lSentBytes + iPacketSize) > bTxBuffer.Length)
                {
                    iSentBytes = bTxBuffer.Length - lSentBytes;
                }
                else
                {
                    iSentBytes = iPacketSize;
                }

                bSentBuffer = new byte[iSentBytes];
                Array.Copy(bTxBuffer, lSentBytes, bSentBuffer, 0, iSentBytes);

                if ((iRet = WriteData(bSentBuffer)) != SUCCESS)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextWide(689610250, 4, 2L), CommLayer.PridaRixError.PRIDARIXERR_WRITE.ToString(), iRet));
                    SetWPacketSize(cWritePacket);
                    SetRPacketSize(cReadPacket);
                    throw (new PridaRixException(PridaRixError.PRIDARIXERR_WRITE));
                }

                // The pause follows every slice, including the last one.
                Thread.Sleep(iSleep);
                bSentBuffer = null;
                lSentBytes += iSentBytes;

                if (lSentBytes >= bTxBuffer.Length)
                {
                    break;
                }
            }

            SetWPacketSize(cWritePacket);
            SetRPacketSize(cReadPacket);

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(8, 'É', iSleep, 1812918820));
        }
        #endregion Read, Write Functions

        #region Functions relative to the hdw parameters
        /// <summary>
        /// Sets the packet size the port object uses for writes. Needs a port object, since rxCom
        /// is used directly.
        /// </summary>
        public void SetWPacketSize(int _lWritePacket)
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(3, 782118354, null, typeof(TelveBex.Models.BlackmarkIntDataInfo)));

            rxCom.PacketSizeWrite = _lWritePacket;
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeLiteral(null, 2, 1553390288), _lWritePacket));

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(6, '\u0005', 10, 1812918826));
        }

        /// <summary>
        /// Returns the size through the ref argument; the chunked Write uses it to save the size
        /// before changing it.
        /// </summary>
        public void GetWPacketSize(ref int _lWritePacket)
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(7, 782118358, null, typeof(SoftFont)));
            _lWritePacket = rxCom.PacketSizeWrite;
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeLiteral(null, 4, 1553390294), _lWritePacket));
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(4, 'á', 11, 1812918824));
        }

        public void SetRPacketSize(int _lReadPacket)
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(5, 782118356, null, typeof(UsbPrnPort.DeviceEntry)));

            rxCom.PacketSizeRead = _lReadPacket;
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextWide(689610490, 0, 14L), _lReadPacket));

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(4, 'ï', _lReadPacket, 1812918824));
        }

        public void GetRPacketSize(ref int _lReadPacket)
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(6, 782118359, null, typeof(TelveBex.Models.BlackmarkIntDataInfo)));

            _lReadPacket = rxCom.PacketSizeRead;
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextWide(689610494, 4, 11L), _lReadPacket));

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(7, '\u0088', 3, 1812918827));
        }

        /// <summary>
        /// Throws NullReferenceException when no port object exists. The handshake calls it before
        /// every GSI query.
        /// </summary>
        public void CleanRX()
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(5, 782118356, null, typeof(TelveBex.Models.InfoItemPrnCodes)));

            rxCom.CleanRx();

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(6, 'B', 13, 1812918826));
        }

        /// <summary>
        /// Applies the new write timeout and returns the previous one, so the caller can restore
        /// it.
        /// </summary>
        public int SetTimeoutWrite(int _lWriteTimeout)
        {
            int iTimeoutOri;

            iTimeoutOri = rxCom.GetWTimeout();

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(0, 782118353, null, typeof(TelveBex.Windows.CustomMessageBox)));
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(GeneratedInternalTypeHelper.DecodeString(4, 1734059732, null), _lWriteTimeout, iTimeoutOri));

            SetPortWriteTimeout(_lWriteTimeout);

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(4, 'ë', 10, 1812918824));

            return iTimeoutOri;
        }

        public int GetTimeoutWrite()
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(6, 782118359, null, typeof(TelveBex.Views.UiToolsPencil)));
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(2, 'T', 11, 1812918830));

            return rxCom.GetWTimeout();
        }

        /// <summary>
        /// Same as SetTimeoutWrite, for reads. FirstCount is not updated, so a later Open applies
        /// its own timeout again.
        /// </summary>
        public int SetTimeoutRead(int _lReadTimeout)
        {
            int iTimeoutOri;

            iTimeoutOri = rxCom.GetRTimeout();

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(4, 782118357, null, typeof(CommFeaturesData.AltLicenseRetryPrompt)));
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeNameString(5, 782118389, null, typeof(TelveBex.Models.SetupItemTypeCheckboxes)), _lReadTimeout, iTimeoutOri));
            SetPortReadTimeout(_lReadTimeout);
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(8, 'ô', 9, 1812918820));

            return iTimeoutOri;
        }

        public int GetTimeoutRead()
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(0, 782118353, null, typeof(PSWHeaderFonts)));
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(3, '\u0002', 14, 1812918831));

            return rxCom.GetRTimeout();
        }
        #endregion Functions relative to the hdw parameters

        #region Private Functions
        /// <summary>
        /// Closes any current port and creates an unopened port object for the type. NONE or any
        /// other value returns FAILURE and leaves rxCom null. GetPortInfo_* cast rxCom to the class
        /// chosen here for each type.
        /// </summary>
        public int InitCommunication(CommunicationPorts.ComPort.COMMPORTTYPE cDeviceType)
        {
            ClosePort();

            if (cDeviceType == CommunicationPorts.ComPort.COMMPORTTYPE.SERIAL)
            {
                rxCom = new BitSourceType();
            }
            else if (cDeviceType == CommunicationPorts.ComPort.COMMPORTTYPE.ETHERNET)
            {
                rxCom = new EthernetPort();
            }
            else if (cDeviceType == CommunicationPorts.ComPort.COMMPORTTYPE.USBPRN)
            {
                rxCom = new UsbPrnPort();
            }
            else if (cDeviceType == CommunicationPorts.ComPort.COMMPORTTYPE.USBHID)
            {
                rxCom = new SetupTypes();
            }
            else if (cDeviceType == CommunicationPorts.ComPort.COMMPORTTYPE.USBSCANNER)
            {
                rxCom = new UsbScannerPort();
            }
            else
            {
                return FAILURE;
            }

            return SUCCESS;
        }

        /// <summary>
        /// Closes the port if there is one and always clears rxCom, so a repeated call does nothing
        /// more.
        /// </summary>
        private void ClosePort()
        {
            //Close Any Currently open Port
            if (rxCom != null)
            {
                rxCom.Close();
            }
            rxCom = null;
        }

        /// <summary>
        /// Always returns SUCCESS, whatever the port object does.
        /// </summary>
        private int SetPortWriteTimeout(int iTimeout)
        {
            rxCom.SetWTimeout(iTimeout);
            return SUCCESS;
        }

        private int SetPortReadTimeout(int iTimeout)
        {
            rxCom.SetRTimeout(iTimeout);
            return SUCCESS;
        }

        /// <summary>
        /// Open passes parity 0, 8 data bits and stop bits 0, with the caller's baud rate and flow
        /// control. Port results other than SUCCESS and FAILURE_PORTBUSY map to FAILURE.
        /// </summary>
        private int OpenSerialPort(string strPortName, int iBaudRate, int iParity, int iDataBits, int iStopBits, int iFlowControl)
        {
            int iRet;

            if ((iRet = rxCom.OpenSerial(strPortName, iBaudRate, iParity, iDataBits, iStopBits, iFlowControl)) != SUCCESS)
            {
                if (iRet == FAILURE_PORTBUSY)
                    return (FAILURE_PORTBUSY);
                return (FAILURE);
            }

            // Every open helper calls CleanRx right after a successful open, before any Read or
            // Write can run.
            rxCom.CleanRx();

            return (SUCCESS);
        }

        private int OpenEthernetPort(string strPortName)
        {
            int iRet = 0;
            string strDefaultPort;
            int nPortNumber;
            int iAux;
            int nRetry;

            nPortNumber = EthernetPort.ServerPort;

            // The name is split at the first ':' into host and port. 'name:9100' gives port 9100,
            // 'name:abc' falls back to EthernetPort.ServerPort, and a name without ':' also uses
            // ServerPort.
            iAux = strPortName.IndexOf(':');
            if (iAux != -1)
            {
                strDefaultPort = strPortName.Substring(0, iAux);
                try
                {
                    nPortNumber = Convert.ToInt32(strPortName.Substring(iAux + 1));
                }
                catch (Exception)
                {
                    nPortNumber = EthernetPort.ServerPort;
                }
            }
            else
            {
                strDefaultPort = strPortName;
                nPortNumber = EthernetPort.ServerPort;
            }

            nRetry = 0;
            // Tries up to MANNUMRETRYOPENETH times, with 500 ms between attempts, so three
            // failures cost about 1 s of sleep. The last attempt's result decides between
            // FAILURE_PORTBUSY and FAILURE.
            while (true)
            {
                iRet = rxCom.OpenEthernet(strDefaultPort, nPortNumber);

                if (iRet == SUCCESS)
                {
                    break;
                }

                nRetry++;
                if (nRetry >= MANNUMRETRYOPENETH)
                {
                    break;
                }

                Thread.Sleep(500);
            }
            if (iRet == SUCCESS)
            {
                rxCom.CleanRx();
                return SUCCESS;
            }
            else if (iRet == FAILURE_PORTBUSY)
            {
                return FAILURE_PORTBUSY;
            }
            return FAILURE;
        }

        /// <summary>
        /// Passes bIsAPrinter on to the port. As in the other USB helpers, only FAILURE_PORTBUSY is
        /// kept apart from other failure codes.
        /// </summary>
        private int OpenUsbPrnPort(string strPortPath, string strBusLocation, string strPathd2xx, bool bIsAPrinter)
        {
            int iRet;

            if ((iRet = rxCom.OpenUsb(strPortPath, strBusLocation, strPathd2xx, bIsAPrinter)) != SUCCESS)
            {
                if (iRet == FAILURE_PORTBUSY)
                    return (FAILURE_PORTBUSY);
                return (FAILURE);
            }

            rxCom.CleanRx();
            return (SUCCESS);
        }

        /// <summary>
        /// HID and scanner ports use the three-argument OpenUsb.
        /// </summary>
        private int OpenUsbHidPort(string strPortPath, string strBusLocation, string strPathd2xx)
        {
            int iRet;

            if ((iRet = rxCom.OpenUsb(strPortPath, strBusLocation, strPathd2xx)) != SUCCESS)
            {
                if (iRet == FAILURE_PORTBUSY)
                    return (FAILURE_PORTBUSY);
                return (FAILURE);
            }

            rxCom.CleanRx();
            return (SUCCESS);
        }

        /// <summary>
        /// When the fixed path and bus location match, Open has already set IsSpecialScanner before
        /// this call.
        /// </summary>
        private int OpenUsbScannerPort(string strPortPath, string strBusLocation, string strPathd2xx)
        {
            int iRet;

            if ((iRet = rxCom.OpenUsb(strPortPath, strBusLocation, strPathd2xx)) != SUCCESS)
            {
                if (iRet == FAILURE_PORTBUSY)
                    return (FAILURE_PORTBUSY);
                return (FAILURE);
            }

            rxCom.CleanRx();
            return (SUCCESS);
        }

        /// <summary>
        /// Any non-SUCCESS port result becomes FAILURE, so callers cannot tell a busy port from
        /// other write errors.
        /// </summary>
        private int WriteData(byte[] bData)
        {
            int iRet;

            if ((iRet = rxCom.Write(bData)) != SUCCESS)
            {
                return FAILURE;
            }

            return SUCCESS;
        }

        /// <summary>
        /// Returns null with FAILURE when the port reports an error, dropping any reply data. On
        /// success the reply is returned as the port gave it.
        /// </summary>
        private byte[] WriteReadData(byte[] bData, ref int iResult)
        {
            int iRet;
            object oRet;

            iRet = SUCCESS;
            oRet = rxCom.WriteReadI0(bData, ref iRet);
            if (iRet != SUCCESS)
            {
                iResult = FAILURE;
                return null;
            }

            iResult = SUCCESS;

            return (byte[])oRet;
        }

        /// <summary>
        /// Unlike WriteReadData, this returns the bytes even when the port reports an error. The as
        /// cast turns any result that is not a byte[] into null.
        /// </summary>
        private byte[] ReadData(ref int iResult)
        {
            int iRet;
            object oRet;

            iRet = SUCCESS;
            oRet = rxCom.Read(ref iRet);
            if (iRet != SUCCESS)
            {
                iResult = FAILURE;
                return oRet as byte[];
            }

            iResult = SUCCESS;

            return oRet as byte[];
        }
        #endregion Private Functions

        public class PacketInfo { }
    }
}
