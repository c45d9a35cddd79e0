/*
 * Base type for headers of printer loader files. It records which kind of header it is and offers
 * two virtual extraction methods that return 0 here. A subclass sets HeaderType in its constructor
 * and overrides those methods to parse its own layout.
 */
namespace TelveBex
{
    public class PSWHeader
    {
        /// <summary>
        /// The trailing comments give each member's implicit numeric value; NONE is 0.
        /// </summary>
        public enum HTYPE
        {
            NONE,                   
            PRINTER,                // 1
            SOFTWARE,               // 2
            LOGOS,                  // 3
            FONTS,                  // 4
            USBLOADER,              // 5
            BOOTLOADER,             // 6
            GENERICDATA,            // 7
            MODULE,                 // 8
            FONTS_PROP,             // 9
            BIN,                    // 10
            UPGRADE,                // 11
        };

        private PSWHeader.HTYPE _HeaderType;

        public PSWHeader.HTYPE HeaderType
        {
            get { return _HeaderType; }
            set { _HeaderType = value; }
        }

        //************************************************
        public PSWHeader()
        {
            // A plain PSWHeader has no kind until a subclass or a caller sets one.
            HeaderType = HTYPE.NONE;
        }

        //************************************************
        /*
         * Extract from the buffer the main information about the file
         * Return the number of bytes taken out
        */
        public virtual int ExtractHeaderInfo(byte[] bBuffer, int iPosition, ref bool bExtraInformationAvailable)
        {
            // The base reads nothing, reports zero bytes taken, and leaves
            // bExtraInformationAvailable unchanged.
            return 0;
        }
        
        //************************************************
        /*
         * Extract only the "DATA" inside the file, after the HEADER if available
        */
        public virtual int ExtractDataBuffer(byte[] bBuffer, int iStartDataFromFile)
        {
            // Likewise returns 0 without touching the buffer.
            return 0;
        }
    }
}
