/*
 * Reads a binary package header from a byte buffer and, in the same call, copies the binary
 * payload that follows it into bBinBuffer. The type character picks one of two layouts, and
 * iStartDataIntoFile records the buffer offset where the payload begins.
 */
using System;
using PrinterUpgrade;

namespace TelveBex
{
	public class PSWHeaderBin : PSWHeader
    {
        public static String[] HeaderMarker = new
            String[2] { "B", "2" };

        public PSWFile.PSWTYPE iPswType { get; set;}
        public UInt64 uiBinSize { get; set; }
        public UInt64 uiBinLength{get;set;}
        public Byte[] bBinBuffer { get; set; }
        public Int32 iNumBanks { get; set; }
        public Int32 iStartDataIntoFile { get; set; }
        public PSWHeaderBin()
        {
            HeaderType = PSWHeader.HTYPE.BIN;
        }

        /// <summary>
        /// TYPE2 reads only a four-byte length, so its payload starts five bytes after iPosition
        /// and iNumBanks and uiBinSize keep their earlier values. TYPE1 reads a three-byte length,
        /// one bank-count byte and a three-byte size, so its payload starts eight bytes after
        /// iPosition. Both paths return 0 once the payload is copied.
        /// </summary>
        public override Int32 ExtractHeaderInfo(Byte[] bBuffer, Int32 iPosition, ref Boolean bExtraInformationAvailable)
        {
            String strType;

            strType = System.Text.ASCIIEncoding.GetEncoding(1252).GetString(bBuffer, iPosition, 1);
            iPosition++;

            if (strType == "2")
                iPswType = PSWFile.PSWTYPE.TYPE2;
            else
                iPswType = PSWFile.PSWTYPE.TYPE1;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "PSWType: %d\n" + iPswType);

            if (iPswType == PSWFile.PSWTYPE.TYPE2)
            {
                // Parse BIN length
                uiBinLength = (UInt64)((uint)bBuffer[iPosition] << 24 | (uint)bBuffer[iPosition + 1] << 16
                | (uint)bBuffer[iPosition + 2] << 8 | (uint)bBuffer[iPosition + 3]);

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "BinSize: %d\n" + uiBinLength);

                // Parse Start data address
                iPosition += 4;
                iStartDataIntoFile = iPosition;
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "StartHeader: *0x%08X\n" + iStartDataIntoFile);

                // Prepare buffer
                if (uiBinLength > (UInt64)(bBuffer.Length - iPosition))
                    throw new ArgumentException("BIN length exceeds the available data.");
                // Reached only when the stated length fits in the bytes after the header. A length
                // of 4096 with 4000 bytes left throws ArgumentException above instead.
                bBinBuffer = new Byte[(Int32)uiBinLength];
                Buffer.BlockCopy(bBuffer, iPosition, bBinBuffer, 0, (Int32)uiBinLength);
                return (0);
            }

            // Parse BIN length
            uiBinLength = (UInt64)(bBuffer[iPosition] << 16
                                   | bBuffer[iPosition + 1] << 8
                                   | bBuffer[iPosition + 2]);

            // The three length bytes are taken high byte first, so 0x00, 0x10, 0x00 give 4096.
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "BinSize: %d\n" + uiBinLength);

            // Parse number of banks
            iPosition = iPosition + 3;
            // The bank count is a single byte, so it ranges from 0 to 255.
            iNumBanks = bBuffer[iPosition];

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "iNumBanks: %d\n" + iNumBanks);

            // Parse BIN size
            iPosition = iPosition + 1;
            // uiBinSize is only recorded. The payload copied below is sized by uiBinLength.
            uiBinSize = (UInt64)(bBuffer[iPosition] << 16 | bBuffer[iPosition + 1] << 8
                | bBuffer[iPosition + 2]);

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "uiBinSize: %d\n" + uiBinSize);

            // Parse Start data address
            iPosition += 3;
            iStartDataIntoFile = iPosition;
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "StartHeader: *0x%08X\n" + iStartDataIntoFile);

            // Prepare buffer
            if (uiBinLength > (UInt64)(bBuffer.Length - iPosition))
                throw new ArgumentException("BIN length exceeds the available data.");
            bBinBuffer = new Byte[(Int32)uiBinLength];

            // get binary data
            Array.Copy(bBuffer, iPosition, bBinBuffer, 0, (Int32)uiBinLength);

            return (0);
        }
    }
}
