/*
 * Holds the editable network settings of one Ethernet printer and formats them for display. The
 * constructor fills every field except DHCP with defaults produced by decoding calls, so a new
 * instance is usable before any setter runs. The two read-only properties rebuild their strings
 * from the current field values on every read, so later property changes show up immediately.
 */
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using PrinterUpgrade;
using System.Net;
using System.Security;

namespace TelveBex.CommunicationPorts {
    public class EhernetPrinterData {
        [SecuritySafeCritical]
        static EhernetPrinterData() {
            SetDateTimeTag.InitializeResolverHook();
        }

        public EhernetPrinterData() {
            // Name, model and MAC all start as decoded strings; model and MAC use identical
            // arguments, so they start out equal.
            PrinterName = ConsoleManager.DecodeText(1057311293, 4, null);
            PrinterModel = ConsoleManager.DecodeText(1057311289, 0, null);
            MacAddress = ConsoleManager.DecodeText(1057311289, 0, null);
            // DHCP is never assigned here, so it stays at the bool default of false.
            IsUnique = true;

            IpAddress = SetDateTimeTag.ParseIPAddress<string>(SetDateTimeTag.DecodeString(null, 6, 40853617, null), 355, 'Ş');
            SubnetMask = SetDateTimeTag.ParseIPAddress<string>(SetDateTimeTag.DecodeString(null, 7, 40853616, null), 138, '·');
            // IPAddress.Parse throws FormatException if the decoded text is not a valid address,
            // so construction fails in that case.
            Gateway = IPAddress.Parse(SetDateTimeTag.DecodeString(null, 2, 40853621, null));
        }

        private string printerName;
        private string printerModel;
        private IPAddress ipAddress;
        private IPAddress subnetMask;
        private IPAddress gateway;
        private string macAddress;
        private bool dhcp;
        private bool isUnique;

        /* Set or Get the printer's name. */
        public string PrinterName {
            set { printerName = value; }
            get { return printerName; }
        }

        /* Set or Get the printer's model. */
        public string PrinterModel {
            set { printerModel = value; }
            get { return printerModel; }
        }

        /* Set or Get the printer's IpAddress. */
        public IPAddress IpAddress {
            set { ipAddress = value; }
            get { return ipAddress; }
        }

        /* Set or Get the printer's SubnetMask. */
        public IPAddress SubnetMask {
            set { this.subnetMask = value; }
            get { return this.subnetMask; }
        }

        /* Set or Get the printer's Gateway. */
        public IPAddress Gateway {
            set { gateway = value; }
            get { return gateway; }
        }

        /* Set or Get the printer's MacAddress. */
        public string MacAddress {
            set { macAddress = value; }
            get { return macAddress; }
        }

        /* Set or Get the printer's isDHCP. */
        public bool DHCP {
            set { dhcp = value; }
            get { return dhcp; }
        }

        /// <summary>
        /// Plain flag with no logic attached here; it starts true from the constructor.
        /// </summary>
        public bool IsUnique {
            set { isUnique = value; }
            get { return isUnique; }
        }

        /// <summary>
        /// Builds a six-slot array that alternates live values with decoded text pieces: IP, text,
        /// name, text, MAC, text. App.JoinStrings then combines the slots into one string.
        /// </summary>
        public string PrinterDisplayName {
            get {
                string[] result = new string[6];
                result[0] = App.ObjectToString<object>(IpAddress, 514, 'ȉ');
                result[1] = SetDateTimeTag.DecodeNameString(0, 782118545, null, typeof(BitSourceType.PrinterTypeMarker));
                result[2] = PrinterName;
                result[3] = ConsoleManager.DecodeTextWide(689602776, 3, 5L);
                result[4] = MacAddress;
                result[5] = ConsoleManager.DecodeTextObject(1145123749, null, 2);

                return App.JoinStrings(result, 'ɖ', 525);
            }
        }

        /* Get the printer's collection of tool tips text. */
        public string ToolTipsText {
            get {
                // Concatenation writes DHCP as "True" or "False", and a null PrinterName becomes
                // empty text. MacAddress.ToString() throws NullReferenceException if MacAddress
                // has been set to null.
                return ConsoleManager.DecodeText(1057312883, 4, null) + PrinterName + SetDateTimeTag.DecodeLiteral(null, 7, 1553386560) + DHCP + ConsoleManager.DecodeTextWide(689602757, 4, 13L) + App.ObjectToString<object>(IpAddress, 167, '¬') + UiHelpers.DecodeString(null, 7, 1108687875) + App.ObjectToString<object>(SubnetMask, 761, '˲') + BlackmarkAutosetTag.DecryptString(10L, 1070615545, 3, 10) + App.ObjectToString<object>(Gateway, 195, 'È') + SetDateTimeTag.DecodeLiteral(null, 0, 1553386620) + MacAddress.ToString();
            }
        }
    }
}
