/*
 * Parses the software section of a PSW firmware upgrade header, filling in the load address, the
 * bank counts and related fields. It also reports, through a ref flag, whether extra information
 * follows. ExtractHeaderInfo reads a one-character version digit, picks one of two byte layouts,
 * walks the buffer with a local offset and logs each field. It then checks a driver-type byte
 * against UpgradeHeader.SupportedTypeBytes. ExtractDataBuffer does no work and returns zero.
 */
using System;
using System.Windows;
using PrinterUpgrade;

namespace TelveBex
{
    public class PSWHeaderSoftware : PSWHeader
    {
        /// <summary>
        /// One character each, as PSWFile reads it: the second is the TYPE2 version digit.
        /// </summary>
        public static string[] HeaderMarker = new string[] { "P", "1" };

        PSWFile.PSWTYPE _pswType;
        private int _numBank;
        private int _numTotBanks;
        private System.UInt64 _addrStart;
        private string _remHeaderSupp;
        private string _headerType;

        public PSWFile.PSWTYPE iPswType
        {
            get { return _pswType; }
            set { _pswType = value; }
        }
        public int iNumBank
        {
            get { return _numBank; }
            set { _numBank = value; }
        }
        public int iNumTotBanks
        {
            get { return _numTotBanks; }
            set { _numTotBanks = value; }
        }
        public ulong uiAddrStart
        {
            get { return _addrStart; }
            set { _addrStart = value; }
        }
        public string strRelHeaderSupp
        {
            get { return this._remHeaderSupp; }
            set { this._remHeaderSupp = value; }
        }
        public string strHeaderType
        {
            get { return this._headerType; }
            set { this._headerType = value; }
        }

        public PSWHeaderSoftware()
            : base()
        {
            // Marks this instance in the base class as the software kind of header.
            this.HeaderType = HTYPE.SOFTWARE;
        }

        /// <summary>
        /// The position is passed by value, so the caller's offset is not advanced. The flag is
        /// only ever set to true, never cleared, so the caller must start it at false. A buffer
        /// shorter than the chosen layout throws from the array index or from GetString.
        /// </summary>
        public override int ExtractHeaderInfo(byte[] bBuffer, int iPosition, ref bool bExtraInformationAvailable)
        {
            byte bTemp;
            string strTemp;

            // Only the ASCII character '1' selects TYPE2; every other byte value falls through to
            // TYPE1.
            strTemp = System.Text.Encoding.ASCII.GetString(bBuffer, iPosition, 1);

            iPosition = iPosition + 1;

            if (strTemp == "1")
            {
                iPswType = PSWFile.PSWTYPE.TYPE2;
            }
            else
            {
                iPswType = PSWFile.PSWTYPE.TYPE1;
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "SwVer: " + iPswType.ToString());

            if (iPswType == PSWFile.PSWTYPE.TYPE2)
            {
                // Two bytes between the version digit and the address are skipped.
                iPosition = iPosition + 2;

                // The address is read big-endian over four bytes: 0x12 0x34 0x56 0x78 gives
                // 0x12345678.
                uiAddrStart = (ulong)(((uint)bBuffer[iPosition] << 24) | ((uint)bBuffer[iPosition + 1] << 16) | ((uint)bBuffer[iPosition + 2] << 8) | ((uint)bBuffer[iPosition + 3]));
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "Addr:0x" + uiAddrStart.ToString());

                iPosition = iPosition + 4;
                strRelHeaderSupp = System.Text.Encoding.ASCII.GetString(bBuffer, iPosition, 3);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "RelHeaderSupp: " + strRelHeaderSupp);

                iPosition = iPosition + 3;
                strHeaderType = System.Text.Encoding.ASCII.GetString(bBuffer, iPosition, 1);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "HeaderType: " + strHeaderType);

                iPosition = iPosition + 1;
                bTemp = bBuffer[iPosition];
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "DriverType: " + bTemp);

                // In total the TYPE2 layout consumes 1+2+4+3+1+1 = 12 bytes from the starting
                // position.
                iPosition = iPosition + 1;

                if (Array.IndexOf(UpgradeHeader.SupportedTypeBytes, bTemp) > -1)
                {
                    bExtraInformationAvailable = true;
                }
            }

            // The TYPE2 branch never changes iPswType, so exactly one of the two layouts is
            // parsed.
            if (iPswType == PSWFile.PSWTYPE.TYPE1)
            {
                byte value4;
                // Each bank count is a single byte, so it ranges from 0 to 255.
                iNumBank = bBuffer[iPosition];
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "NumBanksPresent: " + iNumBank.ToString());

                iPosition = iPosition + 1;
                iNumTotBanks = bBuffer[iPosition];
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "NumTotBanks: " + iNumTotBanks.ToString());

                iPosition = iPosition + 1;
                // The TYPE1 address is only 24 bits, big-endian: 0x01 0x80 0x00 gives 0x018000.
                uiAddrStart = (ulong)((bBuffer[iPosition] << 16) | (bBuffer[iPosition + 1] << 8) | (bBuffer[iPosition + 2]));
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "Addr:0x" + uiAddrStart.ToString());

                iPosition = iPosition + 3;
                value4 = bBuffer[iPosition];
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "DriverType: " + value4);

                // The TYPE1 layout consumes 1+1+1+3+1 = 7 bytes from the starting position.
                iPosition = iPosition + 1;
                if (Array.IndexOf(UpgradeHeader.SupportedTypeBytes, value4) > -1)
                {
                    bExtraInformationAvailable = true;
                }
            }
            // Every path returns 0, so the number of bytes consumed is never reported to the
            // caller.
            return 0;
        }

        public override int ExtractDataBuffer(byte[] bBuffer, int iStartDataFromFile)
        {
            //No need to access data at this stage

            return 0;
        }
    }
}
