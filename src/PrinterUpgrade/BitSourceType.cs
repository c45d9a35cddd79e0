/*
 * Serial (COM) port on System.IO.Ports.SerialPort. OpenSerial takes the numeric settings that
 * CommLayer passes (Win32 DCB style), Write sends in PacketSizeWrite chunks, Read returns what
 * arrived, waiting up to the read timeout for the first byte. The static methods list the COM
 * ports and tell whether a port is virtual (USB, Bluetooth ...), which CommLayer needs for the
 * pause between a close and the next open and the upgraders for the reset wait.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using Microsoft.Win32;
using TelveBex.CommunicationPorts;

namespace PrinterUpgrade {
    internal sealed class BitSourceType : ComPort {
        // Only used as type arguments of the string decoders.
        public class PortEntry { }
        public class PortSettings { }
        public class Entry { }
        public class PrinterTypeMarker { }
        public class YesNoButtonKey { }
        public class SourceItem { }

        private const int DefaultPacketSize = 4096;

        private SerialPort m_port;
        private int m_iWriteTimeout;
        private int m_iReadTimeout;

        /// <summary>
        /// For an opened virtual port, the instance id of the device behind it in device-path
        /// form (see UsbPrnPort.FindPortDevice), which the upgraders watch for the reset; null for
        /// a real port or when the device is not found.
        /// </summary>
        public string deviceId;

        public string Device {
            get { return deviceId; }
        }

        public BitSourceType() : base() {
            base.CommPortType = COMMPORTTYPE.SERIAL;
            base.PacketSizeWrite = DefaultPacketSize;
            base.PacketSizeRead = DefaultPacketSize;
        }

        /// <summary>
        /// One entry per COM port name known to the system, in that order: Message is the name,
        /// Succeeded stays false and Detail null.
        /// </summary>
        public static List<StatusSnapshot> EnumPorts() {
            List<StatusSnapshot> list = new List<StatusSnapshot>();
            foreach (string name in SerialPort.GetPortNames()) {
                StatusSnapshot snapshot = new StatusSnapshot();
                snapshot.Message = name;
                list.Add(snapshot);
            }
            return list;
        }

        /// <summary>
        /// True when the port is served by another driver than the standard serial one: in
        /// HKLM\HARDWARE\DEVICEMAP\SERIALCOMM its device name does not start with \Device\Serial.
        /// </summary>
        public static bool IsVirtualComPort(string strPortName) {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM")) {
                // The key is missing when the system has no COM port at all.
                foreach (string device in key == null ? new string[0] : key.GetValueNames()) {
                    if (string.Compare(key.GetValue(device) as string, strPortName, true) == 0)
                        return !device.StartsWith(@"\Device\Serial", StringComparison.OrdinalIgnoreCase);
                }
            }
            return false;
        }

        /// <summary>
        /// Parity 0-4 = none, odd, even, mark, space; stop bits 0/1/2 = one, one and a half, two;
        /// flow control 0 = none, 1 = RTS/CTS, 2 = XON/XOFF. DTR is raised, and RTS too when it is
        /// not used for the handshake. Returns 0, -2 when the port is in use, -1 on other errors.
        /// </summary>
        public override int OpenSerial(string strComPort, int _lBaudRate, int _lParity, int _lbSize, int _bStop, int _lFxControl) {
            SerialPort port;
            Close();
            try {
                port = new SerialPort(strComPort, _lBaudRate, (Parity)_lParity, _lbSize,
                    _bStop == 2 ? StopBits.Two : _bStop == 1 ? StopBits.OnePointFive : StopBits.One);
                port.Handshake = _lFxControl == 1 ? Handshake.RequestToSend : _lFxControl == 2 ? Handshake.XOnXOff : Handshake.None;
                port.DtrEnable = true;
                if (port.Handshake != Handshake.RequestToSend)
                    port.RtsEnable = true;
                port.WriteTimeout = Scale(m_iWriteTimeout);
                port.ReadTimeout = Scale(m_iReadTimeout);
                port.Open();
            } catch (UnauthorizedAccessException) {
                return -2;
            } catch (Exception) {
                return -1;
            }
            m_port = port;
            IsVirtualPort = IsVirtualComPort(strComPort);
            deviceId = IsVirtualPort ? UsbPrnPort.FindPortDevice(strComPort) : null;
            return 0;
        }

        public override void Close() {
            if (m_port != null)
                m_port.Close();
            m_port = null;
        }

        /// <summary>
        /// Sends the buffer in PacketSizeWrite chunks; each must go out within the write timeout.
        /// Returns 0, or -1 on error or timeout.
        /// </summary>
        public override int Write(byte[] bBuffer) {
            int chunk = PacketSizeWrite > 0 ? PacketSizeWrite : bBuffer.Length;
            try {
                for (int offset = 0; offset < bBuffer.Length; offset += chunk)
                    m_port.Write(bBuffer, offset, Math.Min(chunk, bBuffer.Length - offset));
            } catch (Exception) {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Waits up to the read timeout for data and returns what is buffered, at most
        /// PacketSizeRead bytes. On a timeout it returns null with iReturn 0, on an error null
        /// with iReturn -1; on success iReturn is 0.
        /// </summary>
        public override byte[] Read(ref int iReturn) {
            byte[] buffer = new byte[PacketSizeRead > 0 ? PacketSizeRead : DefaultPacketSize];
            int count;
            iReturn = 0;
            try {
                count = m_port.Read(buffer, 0, buffer.Length);
            } catch (TimeoutException) {
                return null;
            } catch (Exception) {
                iReturn = -1;
                return null;
            }
            Array.Resize(ref buffer, count);
            return buffer;
        }

        public override void CleanRx() {
            m_port.DiscardInBuffer();
        }

        public override void CleanTx() {
            m_port.DiscardOutBuffer();
        }

        /// <summary>
        /// Timeouts are in ms; 0 or less means no limit.
        /// </summary>
        public override void SetWTimeout(int iTimeoutWrite) {
            m_iWriteTimeout = iTimeoutWrite;
            if (m_port != null)
                m_port.WriteTimeout = Scale(iTimeoutWrite);
        }

        public override int GetWTimeout() {
            return m_iWriteTimeout;
        }

        public override void SetRTimeout(int iTimeoutRead) {
            m_iReadTimeout = iTimeoutRead;
            if (m_port != null)
                m_port.ReadTimeout = Scale(iTimeoutRead);
        }

        public override int GetRTimeout() {
            return m_iReadTimeout;
        }

        private static int Scale(int timeout) {
            return timeout <= 0 ? SerialPort.InfiniteTimeout : timeout;
        }
    }
}
