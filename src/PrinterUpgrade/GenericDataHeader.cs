/*
 * Holds the priority, timeout, serial number, description and label of a message header, and marks
 * itself as the generic-data header type when constructed. The properties are plain get/set pairs
 * over private fields, with no range or null checks. A static constructor fills a one-entry name
 * table that all instances share.
 */
using TelveBex;
using TelveBex.Tools;

namespace PrinterUpgrade
{
    internal sealed class GenericDataHeader : PSWHeader
    {
        /// <summary>
        /// Shared by every instance and publicly writable; the static constructor gives it exactly
        /// one entry.
        /// </summary>
        public static string[] LookupNames;

        private int priority;

        private int timeout;

        /// <summary>
        /// Unsigned 64-bit, so serial numbers cannot be negative.
        /// </summary>
        private ulong serialNumber;

        private string description;

        private string label;

        public int Priority
        {
            get
            {
                return this.priority;
            }
            set
            {
                this.priority = value;
            }
        }

        public int Timeout
        {
            get
            {
                return this.timeout;
            }
            set
            {
                this.timeout = value;
            }
        }

        public ulong SerialNumber
        {
            get
            {
                return this.serialNumber;
            }
            set
            {
                this.serialNumber = value;
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                this.description = value;
            }
        }

        public string Label
        {
            get
            {
                return this.label;
            }
            set
            {
                this.label = value;
            }
        }

        public GenericDataHeader()
        {
            // Every new instance gets the GENERICDATA value of the base HTYPE enumeration as its
            // header type.
            base.HeaderType = PSWHeader.HTYPE.GENERICDATA;
        }

        public override int ExtractDataBuffer(byte[] b, int offset)
        {
            var num = 0;
            return num;
        }

        /// <summary>
        /// Runs once, before the type is first used, so LookupNames is filled before any instance
        /// exists.
        /// </summary>
        static GenericDataHeader()
        {
            GenericDataHeader.LookupNames = new string[1];
            GenericDataHeader.LookupNames[0] = ConsoleManager.DecodeTextObject(1145123392, null, 7);
        }
    }
}
