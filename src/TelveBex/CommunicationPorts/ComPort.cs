#define SERIAL
#define eUSB
using System;
using System.Linq;

#if SERIAL
#endif
#if eUSB
#endif
using System.Windows;
using TelveBex.Communication;
using System.IO.Ports;
using TelveBex.Models;
using System.Threading;
using TelveBex.Models.ToolsItems;

namespace TelveBex.CommunicationPorts
{
    public class ComPort
    {
        public System.Threading.Mutex mutexTxRx = new System.Threading.Mutex();
        /// <summary>
        /// Define type port.
        /// </summary>
        public enum COMMPORTTYPE
        {
            NONE = -1,              //!< No type
            SERIAL = 0,             //!< Serial type
            ETHERNET = 1,           //!< Ethernet type
            USBPRN = 2,             //!< USB port for Printer
            USBHID = 3,             //!< USB port for HID
            USBSCANNER = 4         //!< USB port for Scanner
        };

        private COMMPORTTYPE m_CommPortType = COMMPORTTYPE.NONE;
        private bool m_bIsVirtualPort = false;
        private int m_iPacketSizeRead;         //!< no of byte for read
        private int m_iPacketSizeWrite;        //!< no of byte for write
        private bool m_bSupportSecondInterface = false;

        public COMMPORTTYPE CommPortType
        {
            get { return m_CommPortType; }
            set { m_CommPortType = value; }
        }

        public bool IsVirtualPort
        {
            get { return m_bIsVirtualPort; }
            set { m_bIsVirtualPort = value; }
        }

        #region Virtual function
        /// <summary>
        /// Close link communication function.
        /// This function close all handle linked with the communication port.
        /// </summary>
        public virtual void Close()
        {
        }

        /// <summary>
        /// Send a buffer in data link.
        /// The function check availability and send buffer.
        /// </summary>
        /// <param name="bBuffer">Buffer to write</param>
        /// <returns>
        /// Return number of bytes written : -1 if error
        /// </returns>
        public virtual int Write(Byte[] bBuffer)
        {
            int iReturn = -1;
            return iReturn;
        }

        /// <summary>
        /// Read a buffer in data link.
        /// The function return the buffer readen from the port.
        /// This function should manage other events meantime.
        /// </summary>
        /// <param name="iReturn">Number of byte readed (-1 for error and 0 for time out)</param>
        /// <returns>
        /// Return the buffer readed
        /// </returns>
        public virtual Byte[] Read(ref int iReturn)
        {
            return null;
        }

        /// <summary>
        /// Send command to USB controler
        /// </summary>
        /// <param name="bBuffer">command to write</param>
        /// <param name="iReturn">how many byte works</param>
        /// <returns>buffer return</returns>
        public virtual Byte[] WriteReadI0(Byte[] bBuffer, ref int iReturn)
        {
            return null;
        }
        /// <summary>
        /// This function Clean Rx Com Port
        /// </summary>
        public virtual void CleanRx()
        {
        }
        /// <summary>
        /// This function Clean Tx Com Port
        /// </summary>
        public virtual void CleanTx()
        {
        }
        /// <summary>
        /// This function change write timeout
        /// </summary>
        /// <param name="iTimeoutWrite">Write timeout</param>
        public virtual void SetWTimeout(int iTimeoutWrite)
        {
        }
        /// <summary>
        /// This function gives write timeout
        /// </summary>
        /// <returns>Write timeout</returns>
        public virtual int GetWTimeout()
        {
            return 0;
        }
        /// <summary>
        /// This function change read timeout
        /// </summary>
        /// <param name="iTimeoutRead">Read timeout</param>
        public virtual void SetRTimeout(int iTimeoutRead)
        {
        }
        /// <summary>
        /// This function gives read timeout
        /// </summary>
        /// <returns>Read timeout</returns>
        public virtual int GetRTimeout()
        {
            return 0;
        }
        /// <summary>
        /// This function gives packet size for read operation
        /// </summary>
        public int PacketSizeRead
        {
            get { return m_iPacketSizeRead; }
            set { m_iPacketSizeRead = value; }
        }

        /// <summary>
        /// This function gives packet size for write operation
        /// </summary>
        public int PacketSizeWrite
        {
            get { return m_iPacketSizeWrite; }
            set { m_iPacketSizeWrite = value; }
        }

        /// <summary>
        /// Get flag to test if second link support
        /// </summary>
        public bool SupportSecondInterface
        {
            get { return m_bSupportSecondInterface; }
            set { m_bSupportSecondInterface = value; }
        }

        #endregion

        #region Virtual func

        /// <summary>
        /// Open serial function.
        /// The function sets the conection with serial port.
        /// </summary>
        /// <param name="strComPort">Com port name (for serial)</param>
        /// <param name="_lBaudRate">Baud rate</param>
        /// <param name="_lParity">Parity</param>
        /// <param name="_lbSize">Size of each character </param>
        /// <param name="_bStop">Stop bits used</param>
        /// <param name="_lFxControl">Flow control use</param>
        /// <returns>
        /// Return :
        ///     -1 if error
        /// </returns>
        public virtual int OpenSerial(String strComPort, int _lBaudRate, int _lParity, int _lbSize, int _bStop, int _lFxControl)
        {
            return -1;
        }

        /// <summary>
        /// Open Usb function.
        /// The function used VID,PID and SN to connect the one of a printer.
        /// </summary>
        /// <param name="strVid">VID number</param>
        /// <param name="strPid">PID number</param>
        /// <param name="strSN">Serial number</param>
        /// <param name="bIsAPrinter">if the target is a printer pass a true value otherwise false</param>
        /// <returns>
        /// Return :
        ///     0 Usb connection establish
        ///     1 if there are another printer with the same number
        ///     -1 if error
        /// </returns>
        public virtual int OpenUsb(String strVid, String strPid, String strSN, bool bIsAPrinter)
        {
            return -1;
        }

        public virtual int OpenUsb(String strVid, String strPid, String strSN)
        {
            return -1;
        }

        /// <summary>
        /// Open connection for ethernet printers.
        /// </summary>
        /// <param name="strIP">IP to connect</param>
        /// <param name="iPort">Port request</param>
        /// <returns>0 when success , Outher on error</returns>
        public virtual int OpenEthernet(String strIP, int iPort)
        {
            int iReturn = -1;
            return iReturn;
        }

        #endregion

        /// <summary>
        /// Handle of an opened device with its names.
        /// </summary>
        internal sealed class PortHandleInfo
        {
            private string m_strDeviceName;
            private string m_strDeviceAlias;
            private IntPtr m_Handle;

            public string DeviceName
            {
                get { return m_strDeviceName; }
                set { m_strDeviceName = value; }
            }

            public string DeviceAlias
            {
                get { return m_strDeviceAlias; }
                set { m_strDeviceAlias = value; }
            }

            public IntPtr Handle
            {
                get { return m_Handle; }
                set { m_Handle = value; }
            }

            public PortHandleInfo()
            {
                DeviceAlias = TelveBex.Tools.ConsoleManager.DecodeText(1057311289, 0, null);
                DeviceName = TelveBex.Tools.ConsoleManager.DecodeText(1057311294, 7, null);
                Handle = IntPtr.Zero;
            }

            /// <summary>
            /// Copy all values from another instance.
            /// </summary>
            /// <param name="source">Instance to copy</param>
            public void CopyFrom(PortHandleInfo source)
            {
                DeviceAlias = source.DeviceAlias;
                DeviceName = source.DeviceName;
                Handle = source.Handle;
            }
        }
    }
}
