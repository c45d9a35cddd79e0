/*
 * Holds the connection parameters for one port and derives two answers from them on every read.
 * Only the fields matching CommPortType matter. IsValid checks that the name or address that type
 * needs is present. IsGenesysUSBScanner compares the USB name with one fixed identifier. Set
 * CommPortType and its matching field before reading either property.
 */
using System;
using TelveBex.CommunicationPorts;

namespace TelveBex.Communication
{
    public class CommPortSettings
    {
        /// <summary>
        /// Starts as NONE, so a fresh instance reports IsValid false until a type is assigned.
        /// </summary>
        private CommunicationPorts.ComPort.COMMPORTTYPE mCommPortType = CommunicationPorts.ComPort.COMMPORTTYPE.NONE;

        private bool mIsValid;
        private bool mIsGenesysUSBScanner;

        private string mstrCommComPortName;
        private ulong mComPortBaudRate;
        private string mstrUsbPortCompleteName;
        private string mstrEthPortIPAddress;
        private Int32 miEthPortIPPort;

        public CommunicationPorts.ComPort.COMMPORTTYPE CommPortType { get => mCommPortType; set => mCommPortType = value; }

        public string CommComPortName { get => mstrCommComPortName; set => mstrCommComPortName = value; }
        public UInt64 ComPortBaudRate { get => mComPortBaudRate; set => mComPortBaudRate = value; }
        public string UsbPortCompleteName { get => mstrUsbPortCompleteName; set => mstrUsbPortCompleteName = value; }
        public string EthPortIPAddress { get => mstrEthPortIPAddress; set => mstrEthPortIPAddress = value; }
        public int EthPortIPPort { get => miEthPortIPPort; set => miEthPortIPPort = value; }

        /// <summary>
        /// Recomputed on each read and stored in mIsValid. Only the presence of the type's name or
        /// address is checked, not the baud rate or IP port, and a whitespace-only string still
        /// passes. For example, ETHERNET with EthPortIPAddress "" yields false, and USBHID with any
        /// non-empty UsbPortCompleteName yields true.
        /// </summary>
        public bool IsValid
        {
            get
            {
                mIsValid = false;
             	switch(CommPortType)
               	{
                	case ComPort.COMMPORTTYPE.SERIAL:
                		if (!string.IsNullOrEmpty(CommComPortName))
                			mIsValid = true;
                		break;
                	case ComPort.COMMPORTTYPE.USBPRN:
                		if (!string.IsNullOrEmpty(UsbPortCompleteName))
                			mIsValid = true;
                		break;
                	case ComPort.COMMPORTTYPE.USBHID:
                		if (!string.IsNullOrEmpty(UsbPortCompleteName))
                			mIsValid = true;
                		break;
                	case ComPort.COMMPORTTYPE.USBSCANNER:
                		if (!string.IsNullOrEmpty(UsbPortCompleteName))
                			mIsValid = true;
                		break;
                	case ComPort.COMMPORTTYPE.ETHERNET:
                		if (!string.IsNullOrEmpty(EthPortIPAddress))
                			mIsValid = true;
                		break;
                	// NONE and any other type land here and stay false.
                	default:
                        break;
               	}
                return mIsValid;
            }
        }

        /// <summary>
        /// True only when the type is USBSCANNER and the upper-cased USB name equals the fixed
        /// identifier exactly. Like IsValid, it is recomputed and stored on every read.
        /// </summary>
        public bool IsGenesysUSBScanner
        {
            get
            {
                mIsGenesysUSBScanner = false;
             	switch(CommPortType)
               	{
                	case ComPort.COMMPORTTYPE.USBSCANNER:
                		// Skips the ToUpper below, which would throw on a null name.
                		if (string.IsNullOrEmpty(UsbPortCompleteName))
                			break;
                		if (string.Compare(this.UsbPortCompleteName.ToUpper(), "000C1001000") == 0)
                			mIsGenesysUSBScanner = true;
                		break;
                	default:
                        break;
               	}
                return mIsGenesysUSBScanner;
            }
        }
    }
}
