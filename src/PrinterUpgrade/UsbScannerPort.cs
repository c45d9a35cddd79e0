/*
 * USB scanner port: a device of the still-image class (usbscan.sys), whose bulk pipes are read
 * and written through ReadFile/WriteFile just like a USB printer, so everything but the interface
 * class comes from UsbPrnPort.
 */
using System;
using System.Collections.Generic;
using TelveBex.CommunicationPorts;

namespace PrinterUpgrade {
    internal sealed class UsbScannerPort : UsbPrnPort {
        // Only used as type argument of the string decoders.
        public class ProgressView { }

        /// <summary>GUID_DEVINTERFACE_IMAGE</summary>
        private static readonly Guid GuidImage = new Guid(0x6bdd1fc6, 0x810f, 0x11d0, 0xbe, 0xc7, 0x08, 0x00, 0x2b, 0xe2, 0x09, 0x2f);

        /// <summary>
        /// Backing field of IsSpecialScanner. CommLayer.Open sets it for one fixed path and bus
        /// location; PrinterComm then gives up on the device instead of handshaking with it.
        /// </summary>
        public bool isSpecialScanner;

        public bool IsSpecialScanner {
            get { return isSpecialScanner; }
            set { isSpecialScanner = value; }
        }

        protected override Guid InterfaceGuid {
            get { return GuidImage; }
        }

        public UsbScannerPort() : base() {
            base.CommPortType = COMMPORTTYPE.USBSCANNER;
        }

        public static new List<string> EnumDevices() {
            return EnumDevices(GuidImage);
        }
    }
}
