/*
 * Reads the fields of a logo package header from a byte buffer into properties, then uses them to
 * copy the logo's bitmap bytes out of the buffer. ExtractHeaderInfo must run before
 * ExtractDataBuffer on the same instance, because the copy depends on the type, dot sizes and
 * start address it sets. Multi-byte numbers are read high byte first, and text fields are decoded
 * as Windows-1252.
 */
using System;
using PrinterUpgrade;

namespace TelveBex
{
	public class PSWHeaderLogos : PSWHeader
    {
        public static String[] HeaderMarker = new
            String[2] { "PSWLOGO", ";" };

        public PSWFile.PSWTYPE iPswType { get; set;}
        public Int32 iNumLogo { get; set;}
        public Int32 iTotLogos { get; set;}
        public Int32 iDotSizeX { get; set;}
        public Int32 iDotSizeY { get; set;}
        public UInt64 uiAddrStart { get; set;}
        public Int32 iNumColors {get;set;}
        public String strHeaderType {get;set;}
        public String strRelHeaderSupp { get; set; }
        public Byte[] bDataBuffer { get; set; }
        public PSWHeaderLogos()
        {
            HeaderType = PSWHeader.HTYPE.LOGOS;
        }

        /// <summary>
        /// The fields start at iPosition in this order: one type character ('2' means TYPE2,
        /// anything else means TYPE1), logo number, total logos, two-byte width and two-byte height
        /// in dots, a start address of four bytes for TYPE2 or three for TYPE1, colour count, a
        /// three-character RelHeaderSupp and a one-character header type. That makes 16 or 15
        /// bytes. It always returns 0 and leaves bExtraInformationAvailable unchanged.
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

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "PSWType: %d" + iPswType);

            iNumLogo = bBuffer[iPosition];
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "NumberLogo: %d" + iNumLogo);
            iPosition++;

            iTotLogos = bBuffer[iPosition];
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "TotalLogo: %d" + iTotLogos);
            iPosition++;

            // High byte first: the bytes 0x01, 0x80 give 384 dots.
            iDotSizeX = bBuffer[iPosition] << 8 | bBuffer[iPosition + 1];
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "DotSizeX: %d" + iDotSizeX);
            iPosition += 2;
            iDotSizeY = bBuffer[iPosition] << 8 | bBuffer[iPosition + 1];
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "DotSizeY: %d" + iDotSizeY);
            iPosition += 2;

            if (iPswType == PSWFile.PSWTYPE.TYPE2)
            {
                uiAddrStart = (UInt64)((uint)bBuffer[iPosition] << 24 | (uint)bBuffer[iPosition + 1] << 16
                | (uint)bBuffer[iPosition + 2] << 8 | (uint)bBuffer[iPosition + 3]);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "AddrStart: 0x%08X" + uiAddrStart);
                iPosition = iPosition + 4;
            }
            else
            {
                uiAddrStart = (UInt64)(bBuffer[iPosition] << 16 | bBuffer[iPosition + 1] << 8
                | bBuffer[iPosition + 2]);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "AddrStart: 0x%08X" + uiAddrStart);
                iPosition = iPosition + 3;
            }

            iNumColors = bBuffer[iPosition];
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "NumColor: %d" + iNumColors);
            iPosition++;

            strRelHeaderSupp = System.Text.Encoding.GetEncoding(1252).GetString(bBuffer, iPosition, 3);
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "RelHeaderSupp: %s" + strRelHeaderSupp);
            iPosition += 3;
            strHeaderType = System.Text.Encoding.GetEncoding(1252).GetString(bBuffer, iPosition, 1);
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "HeaderType: %s" + strHeaderType);

            return (0);
        }


        /// <summary>
        /// The copy size is the width in whole bytes times the height. A logo of 384 by 100 dots
        /// gives 48 * 100 = 4800 bytes, and a width that is not a multiple of 8 drops its leftover
        /// dots.
        /// </summary>
        public override Int32 ExtractDataBuffer(Byte[] bBuffer, Int32 iStartDataFromFile)
        {
            UInt32 iDataSize;
            UInt64 uiAddrToCopyFrom;

            iDataSize = 0;
            iDataSize = (UInt32)(iDotSizeX / 8);
            iDataSize *= (UInt32)iDotSizeY;

            if (iPswType != PSWFile.PSWTYPE.TYPE2)
            {
                uiAddrToCopyFrom = (UInt64)uiAddrStart;
            }
            else
            {
                // For TYPE2 the address is taken relative to iStartDataFromFile, so a start
                // address of 0x1000 with iStartDataFromFile 0x800 copies from offset 0x800. If
                // iStartDataFromFile is larger, the unsigned subtraction wraps to a huge value and
                // the bounds check below throws.
                uiAddrToCopyFrom = uiAddrStart - (UInt64)iStartDataFromFile;
            }

            // The check compares the size with the bytes left after the offset instead of adding
            // offset and size, so the comparison itself cannot overflow.
            if (uiAddrToCopyFrom > (UInt64)bBuffer.Length
                || (UInt64)iDataSize > (UInt64)bBuffer.Length - uiAddrToCopyFrom)
                throw new ArgumentException("Logo data exceeds the available data.");

            bDataBuffer = new Byte[iDataSize];
            Buffer.BlockCopy(bBuffer, (Int32)uiAddrToCopyFrom, bDataBuffer, 0, (Int32)iDataSize);

            return (0);
        }
    }
}
