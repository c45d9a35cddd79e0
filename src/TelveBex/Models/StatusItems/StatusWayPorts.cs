/*
 * Records which connection ports a printer offers as a bit mask in PortsAvailable, with one bit
 * per Port value. The mask can be saved to and restored from a SerializationInfo under a key
 * suffixed with a caller-supplied sign. The Available methods test either a single bit or whether
 * any of the three known ports is present.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using TelveBex.Tools;

namespace TelveBex.Models.StatusItems
{
    public class StatusWayPorts
    {
        public enum Port
        {
            /// <summary>
            /// Each port has its own bit, so values combine with OR; for example, STANDARD | UDP is
            /// 1 | 4 = 5.
            /// </summary>
            STANDARD = (1 << 0),
            USB0 = (1 << 1),
            UDP = (1 << 2),
        }

        int iPortsAvailable;
        public int PortsAvailable
        {
            get { return iPortsAvailable; }
            set { iPortsAvailable = value; }
        }

        /// <summary>
        /// Leaves the mask at 0, meaning no port is available.
        /// </summary>
        public StatusWayPorts()
        { }

        public StatusWayPorts(int pavailable)
        {
            PortsAvailable = pavailable;
        }

        #region ISerialization

        public void Serialize_Save(ref SerializationInfo info, ref StreamingContext ctxt, string strFileVersion, string strSign)
        {
            // The key is "PortsAvailable" followed by strSign, so several instances can share one
            // SerializationInfo, and Serialize_Load must receive the same sign. strFileVersion is
            // not used.
            info.AddValue(string.Format("PortsAvailable{0}", strSign), PortsAvailable);
        }

        public static StatusWayPorts Serialize_Load(SerializationInfo info, StreamingContext ctxt, string strFileVersion, string strSign)
        {
            StatusWayPorts StatusWPorts = new StatusWayPorts();

            // SerializationInfo.GetValue throws when the key is absent, so loading requires that a
            // matching save was made.
            StatusWPorts.PortsAvailable = (int)info.GetValue(string.Format("PortsAvailable{0}", strSign), typeof(int));

            return StatusWPorts;
        }

        #endregion

        public bool AvailableStandardPort()
        {
            int iPortToCheck = (int)StatusWayPorts.Port.STANDARD;

            // A nonzero AND means the bit is set; with a mask of 5, this returns true.
            return ((PortsAvailable & iPortToCheck) != 0 ? true : false);
        }

        public bool AvailableUsb0Port()
        {
            int iPortToCheck = (int)StatusWayPorts.Port.USB0;

            return ((PortsAvailable & iPortToCheck) != 0 ? true : false);
        }

        public bool AvailableUdpPort()
        {
            int iPortToCheck = (int)StatusWayPorts.Port.UDP;

            return ((PortsAvailable & iPortToCheck) != 0 ? true : false);
        }

        public bool Available()
        {
            // Returns true if any of the three bits is set. Higher bits are ignored, so a mask of
            // 8 gives false.
            if (AvailableStandardPort())
                return true;
            if (AvailableUsb0Port())
                return true;
            return AvailableUdpPort();
        }
    }
}
