/*
 * Holds a bit mask of the optional modules a printer reports. Each ModuleType value takes one bit
 * and carries a short code in its Description attribute.
 */
using System.IO.IsolatedStorage;

namespace TelveBex
{
    public class ModulesAvailable
    {
        /// <summary>
        /// Values combine with bitwise OR, so FONTS | LOGOS = 1 + 64 = 65. EVERYTHING sets all 16
        /// low bits, which covers bits 0 to 10 and the bit 15 used by OTHER.
        /// </summary>
        public enum ModuleType
        {
            NONE = 0,
            [System.ComponentModel.Description("F")]
            FONTS = 1 << 0,
            [System.ComponentModel.Description("D")]
            FLASHDISK = 1 << 1,
            [System.ComponentModel.Description("H")]
            RFID_HF = 1 << 2,
            [System.ComponentModel.Description("I")]
            RFID_UHF = 1 << 3,
            [System.ComponentModel.Description("E")]
            BLUETOOTH = 1 << 4,
            [System.ComponentModel.Description("")]
            WIFI = 1 << 5,            
            [System.ComponentModel.Description("L")]
            LOGOS = 1 << 6,
            [System.ComponentModel.Description("N")]
            RADIO_ISM = 1 << 7,
            [System.ComponentModel.Description("O")]
            CAMERA = 1 << 8,
            [System.ComponentModel.Description("M")]
            FEEDER = 1 << 9,
            [System.ComponentModel.Description("b")]
            BITSTREAM_FPGA = 1 << 10,
            [System.ComponentModel.Description("OTH")]
            OTHER = 1 << 15,
            EVERYTHING = 0xFFFF
        };

        /// <summary>
        /// The mask is kept as a raw ulong, so testing a module needs a cast. For example,
        /// (DataAvailable &amp; (ulong)ModuleType.FEEDER) != 0 checks bit 9, which is 512.
        /// </summary>
        private ulong dataAvailable = 0;

        public ulong DataAvailable
        {
            set { dataAvailable = value; }
            get { return dataAvailable; }
        }

        public ModulesAvailable()
        {
        }
    }
}
