/*
 * USB HID port. Opening, enumeration and timeouts are those of UsbPrnPort on the HID interface
 * class; the HID driver moves data only in whole reports, so Write cuts the data into output
 * reports (report id 0, zero padded) and Read strips the report id from each input report.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using TelveBex.CommunicationPorts;

namespace PrinterUpgrade {
    internal sealed class SetupTypes : UsbPrnPort {
        // Only used as type arguments of the string decoders.
        public class DeviceEntry { }
        public class StatusPanelView { }

        /// <summary>GUID_DEVINTERFACE_HID</summary>
        private static readonly Guid GuidHid = new Guid(0x4d1e55b2, 0xf16f, 0x11cf, 0x88, 0xcb, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30);

        /// <summary>
        /// Head of HIDP_CAPS; Size covers the reserved and count fields that follow.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 64)]
        private struct HIDP_CAPS { public ushort Usage, UsagePage, InputReportByteLength, OutputReportByteLength; }

        [DllImport("hid.dll")]
        private static extern bool HidD_GetPreparsedData(SafeFileHandle device, out IntPtr preparsedData);
        [DllImport("hid.dll")]
        private static extern bool HidD_FreePreparsedData(IntPtr preparsedData);
        [DllImport("hid.dll")]
        private static extern int HidP_GetCaps(IntPtr preparsedData, out HIDP_CAPS capabilities);

        /// <summary>
        /// Report lengths of the opened device, report id byte included.
        /// </summary>
        private int m_iInputReportLength;
        private int m_iOutputReportLength;

        protected override Guid InterfaceGuid {
            get { return GuidHid; }
        }

        public SetupTypes() : base() {
            base.CommPortType = COMMPORTTYPE.USBHID;
        }

        public static new List<string> EnumDevices() {
            return EnumDevices(GuidHid);
        }

        /// <summary>
        /// Opens as UsbPrnPort does, then reads the report lengths; the packet sizes become the
        /// payload of one report.
        /// </summary>
        public override int OpenUsb(string strPath, string strBusLocation, string strPathd2xx, bool bIsAPrinter) {
            int iReturn = base.OpenUsb(strPath, strBusLocation, strPathd2xx, bIsAPrinter);
            if (iReturn != 0)
                return iReturn;
            IntPtr preparsedData;
            HIDP_CAPS caps;
            HidD_GetPreparsedData(m_handle, out preparsedData);
            HidP_GetCaps(preparsedData, out caps);
            HidD_FreePreparsedData(preparsedData);
            m_iInputReportLength = caps.InputReportByteLength;
            m_iOutputReportLength = caps.OutputReportByteLength;
            PacketSizeRead = m_iInputReportLength - 1;
            PacketSizeWrite = m_iOutputReportLength - 1;
            return 0;
        }

        /// <summary>
        /// One output report per slice of the data. Returns 0, or -1 at the first failed report.
        /// </summary>
        public override int Write(byte[] bBuffer) {
            int chunk = m_iOutputReportLength - 1;
            for (int offset = 0; offset < bBuffer.Length; offset += chunk) {
                byte[] report = new byte[m_iOutputReportLength];
                Array.Copy(bBuffer, offset, report, 1, Math.Min(chunk, bBuffer.Length - offset));
                if (WriteRaw(report, 0, report.Length) != 0)
                    return -1;
            }
            return 0;
        }

        /// <summary>
        /// One input report without its report id; null with iReturn 0 on timeout, -1 on error.
        /// </summary>
        public override byte[] Read(ref int iReturn) {
            byte[] report = new byte[m_iInputReportLength];
            int count = ReadRaw(report);
            iReturn = count < 0 ? -1 : 0;
            if (count <= 1)
                return null;
            byte[] data = new byte[count - 1];
            Array.Copy(report, 1, data, 0, data.Length);
            return data;
        }
    }
}
