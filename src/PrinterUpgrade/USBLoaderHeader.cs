/*
 * Parses the header of a USB loader file from a byte buffer. The constructor tags the header kind
 * as USBLOADER. ExtractHeaderInfo then reads from the given position: a type byte it skips, a
 * four-byte big-endian value into PayloadSize, a three-character ASCII Signature, and a
 * one-character ASCII Title. It logs each value through StatusLogger.
 */
using System;
using System.Text;
using TelveBex;

namespace PrinterUpgrade
{
    internal sealed class UsbLoaderHeader : PSWHeader
    {
        public static string[] EntryNames = new string[] { "" };

        UInt64 uiDecPSpaceVersion;
        string strSubProductCode;
        string strTitle;

        public UInt64 PayloadSize
        {
            get { return uiDecPSpaceVersion; }
            set { uiDecPSpaceVersion = value; }
        }

        public string Signature
        {
            get { return strSubProductCode; }
            set { strSubProductCode = value; }
        }

        public string Title
        {
            get { return strTitle; }
            set { strTitle = value; }
        }

        //************************************************
        public UsbLoaderHeader()
        {
            HeaderType = HTYPE.USBLOADER;
        }

        //************************************************
        /*
         * Extract from the buffer the main information about the file
         * Return the number of bytes taken out
        */
        public override int ExtractHeaderInfo(byte[] bBuffer, int iPosition, ref bool bExtraInformationAvailable)
        {
            // The byte at iPosition is the type marker and is not stored. The whole read spans 9
            // bytes, from iPosition to iPosition + 8, so a shorter buffer makes the indexing or
            // GetString throw.
            iPosition++; // Skip Type
            // The most significant byte comes first: bytes 00 01 02 03 give 65536 + 512 + 3 =
            // 66051.
            PayloadSize = (((UInt64)bBuffer[iPosition]) << 24) |
                          (((UInt64)bBuffer[iPosition + 1]) << 16) |
                          (((UInt64)bBuffer[iPosition + 2]) << 8) |
                          ((UInt64)bBuffer[iPosition + 3]);

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "File Decimal Printer Space Version: " + PayloadSize);

            iPosition += 4;
            Signature = Encoding.ASCII.GetString(bBuffer, iPosition, 3);
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "File sub-Product Identifier: " + Signature);

            iPosition += 3;
            Title = Encoding.ASCII.GetString(bBuffer, iPosition, 1);
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, Title);

            // Returns 0 rather than the 9 bytes read, and bExtraInformationAvailable is left
            // unchanged.
            return 0;
        }

        //************************************************
        /* Extract only the "DATA" inside the file, after the HEADER if available */
        public override int ExtractDataBuffer(byte[] bBuffer, int iStartDataFromFile)
        {
            // Returns 0 without reading the buffer.
            return 0;
        }
    }
}
