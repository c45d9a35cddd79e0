/*
 * Parses the fixed header at the start of a printer upgrade file. ExtractHeaderInfo reads one
 * marker byte to choose between two layouts, then reads a type byte. For a supported type it reads
 * three big-endian 16-bit values (version, data length and checksum) into the properties, logging
 * each one as it goes.
 */
using TelveBex;
using System;
using System.Text;

namespace PrinterUpgrade
{
    /// <summary>
    /// Header of a printer upgrade file
    /// </summary>
    internal sealed class UpgradeHeader : PSWHeader
    {
        /// <summary>
        /// These are the type bytes ExtractHeaderInfo accepts; any other value stops parsing right
        /// after FileType is set.
        /// </summary>
        public static byte[] SupportedTypeBytes;

        private PSWFile.PSWTYPE _fileType;
        private int _rawVersion;
        private int _dataLength;
        private int _checksum;
        /// <summary>
        /// Only the constructor sets this to false. Parsing can turn it on but never back off, so a
        /// reused instance keeps an earlier true.
        /// </summary>
        private bool _hasExtraData;

        public PSWFile.PSWTYPE FileType
        {
            get { return _fileType; }
            set { _fileType = value; }
        }

        public int RawVersion
        {
            get { return _rawVersion; }
            set { _rawVersion = value; }
        }

        public int DataLength
        {
            get { return _dataLength; }
            set { _dataLength = value; }
        }

        public int Checksum
        {
            get { return _checksum; }
            set { _checksum = value; }
        }

        public bool HasExtraData
        {
            get { return _hasExtraData; }
            set { _hasExtraData = value; }
        }

        static UpgradeHeader()
        {
            SupportedTypeBytes = new byte[] { 170, 187, 204 };
        }

        public UpgradeHeader()
        {
            HeaderType = PSWHeader.HTYPE.UPGRADE;
            HasExtraData = false;
        }

        public override int ExtractHeaderInfo(byte[] buffer, int offset, ref bool result)
        {
            // No length is checked before indexing, so the buffer needs at least 18 bytes past
            // offset for the TYPE2 layout and 13 for TYPE1.
            string marker = Encoding.ASCII.GetString(buffer, offset, 1);
            offset++;

            if (marker == "1")
                FileType = PSWFile.PSWTYPE.TYPE2;
            else
                FileType = PSWFile.PSWTYPE.TYPE1;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "" + FileType);

            if (FileType == PSWFile.PSWTYPE.TYPE2)
            {
                // The TYPE2 layout skips ten bytes after the marker, so the type byte sits eleven
                // bytes past the original offset.
                offset += 10;
                byte type = buffer[offset];
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "" + type);
                offset++;

                // For an unsupported type this returns at once, leaving version, length and
                // checksum with whatever they held before.
                if (Array.IndexOf(SupportedTypeBytes, type) == -1)
                    return 0;

                // The value is read big-endian: bytes 0x01 then 0x02 give 0x0102, which is 258.
                RawVersion = buffer[offset] << 8 | buffer[offset + 1];
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "" + RawVersion);
                offset += 2;

                DataLength = buffer[offset] << 8 | buffer[offset + 1];
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "" + DataLength);
                offset += 2;

                Checksum = buffer[offset] << 8 | buffer[offset + 1];
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "" + Checksum);
                offset += 2;

                // In this layout the third supported type byte flags extra data only outside
                // InternalMode; the TYPE1 branch below sets the flag regardless.
                if (type == 204 && !CommandLineVars.InternalMode)
                {
                    HasExtraData = true;
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "");
                }
            }
            else
            {
                // The TYPE1 layout skips five bytes, putting the type byte six past the original
                // offset; the fields then follow in the same order as in TYPE2.
                offset += 5;
                byte type = buffer[offset];
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "" + type);
                offset++;

                if (Array.IndexOf(SupportedTypeBytes, type) == -1)
                    return 0;

                RawVersion = buffer[offset] << 8 | buffer[offset + 1];
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "" + RawVersion);
                offset += 2;

                DataLength = buffer[offset] << 8 | buffer[offset + 1];
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "" + DataLength);
                offset += 2;

                Checksum = buffer[offset] << 8 | buffer[offset + 1];
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "" + Checksum);
                offset += 2;

                if (type == 204)
                {
                    HasExtraData = true;
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "");
                }
            }

            // This returns 0 after both a full read and an early exit, so the properties, not the
            // return value, carry the outcome.
            return 0;
        }

        public override int ExtractDataBuffer(byte[] buffer, int offset)
        {
            return 0;
        }
    }
}
