/*
 * Parses a logo reply by walking ListFields in a fixed order: start marker, command id, logo id,
 * format, file name, size text, data length, data bytes and a closing checksum. Each step checks
 * the field type and stops with null on the first mismatch, logging the failure. From the command
 * id through the data bytes, each field's checksum is added to a running sum. The image is decoded
 * as BMP or raster depending on the format. The file name's drive prefix then decides the storage
 * place of the returned LogoItem.
 */
namespace TelveBex.Models
{
    using System;
    using System.Drawing;
    using TelveBex.Communication;
    using TelveBex.Models.ToolsItems;
    using TelveBex.Tools;
    using PrinterUpgrade;

    public partial class ProtocollFields
    {
        /// <summary>
        /// Fields are read strictly in sequence through index, so a reply with fields in any other
        /// order fails at the first unexpected type. The result is typed object; it is either a
        /// LogoItem or null.
        /// </summary>
        public object CreateLogoData(ref ulong numErrors, ProtocollVersion protVersion)
        {
            string fileName = ConsoleManager.DecodeText(0x3f0372fc, 5, null);
            string sizeText = ConsoleManager.DecodeText(0x3f0372fc, 5, null);
            ulong logoId = 0L;
            LogoItem.LogoType logoType = LogoItem.LogoType.BMP;
            ulong dataLength = 0L;
            ulong checksum = 0L;
            int index = 0;
            byte[] buffer = null;
            int sizeX = 0;
            int sizeY = 0;
            Bitmap image = null;
            ProtocollFieldInfo info;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(5, 782118356, null, typeof(PrinterComm.ConfirmExportPrompt)));

            // The start marker is checked but its checksum is not added, so it takes no part in
            // the final comparison.
            info = this.ListFields[index++];
            if (info.FieldType != GenericConst.FieldDataType.FTYPE_STX)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145120013, null, 3));
                return null;
            }

            info = this.ListFields[index++];
            if (info.FieldType != GenericConst.FieldDataType.FTYPE_VCMDID_VALUE)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145120186, null, 6));
                return null;
            }
            // The running sum starts here with the command id field and grows with each later
            // field up to the data bytes.
            checksum += info.FieldCksum;

            info = this.ListFields[index++];
            if (info.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 2, 1553387779));
                return null;
            }
            logoId = (ulong)info.FieldValueInt;
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeNameString(6, 782116491, null, typeof(GenericGraphicTools.ColorFilterTypes)), logoId));
            checksum += info.FieldCksum;

            info = this.ListFields[index++];
            if (info.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057309785, 0, null));
                return null;
            }
            // Only an exact match with this fixed text selects BMP; any other format value,
            // including an unknown one, is treated as RST.
            if (string.Equals(info.FieldValueStr, ConsoleManager.DecodeTextObject(1145120507, null, 7)))
            {
                logoType = LogoItem.LogoType.BMP;
            }
            else
            {
                logoType = LogoItem.LogoType.RST;
            }
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeString(null, 8, 40859788, null), logoType));
            checksum += info.FieldCksum;

            info = this.ListFields[index++];
            if (info.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 8, 40861172, null));
                return null;
            }
            fileName = info.FieldValueStr;
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(App.DecryptString(7, 'R', 6, 1812914586), fileName));
            checksum += info.FieldCksum;

            info = this.ListFields[index++];
            if (info.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057309784, 1, null));
                return null;
            }
            sizeText = info.FieldValueStr;
            // The size text must yield exactly two integers; if it yields {120, 80}, sizeX becomes
            // 120 and sizeY 80, while one or three numbers reject the reply.
            int[] sizes = GenericFunctions.ExtractIntFromString(sizeText);
            if (sizes == null || sizes.Length != 2)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145125966, null, 8));
                return null;
            }
            sizeX = sizes[0];
            sizeY = sizes[1];
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeText(1057315131, 4, null), sizeText, sizeX, sizeY));
            checksum += info.FieldCksum;

            info = this.ListFields[index++];
            if (info.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 2, 1553387779));
                return null;
            }
            dataLength = (ulong)info.FieldValueInt;
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeString(null, 3, 40859793, null), dataLength));
            checksum += info.FieldCksum;

            info = this.ListFields[index++];
            if (info.FieldType != GenericConst.FieldDataType.FTYPE_VDATABYTES)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(7, '\u0081', 3, 1812921730));
                return null;
            }
            buffer = info.Buffer;
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeString(null, 5, 40859799, null), buffer.Length));
            // The announced length must equal the received byte count; for example, a length field
            // of 4096 with 4090 bytes received returns null.
            if (buffer.Length != (int)dataLength)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(ConsoleManager.DecodeText(1057315298, 1, null), buffer.Length, dataLength));
                return null;
            }
            checksum += info.FieldCksum;

            // A decoding failure is logged but does not stop parsing, so image stays null and the
            // logo can still be returned once the checksum matches.
            if (logoType == LogoItem.LogoType.BMP)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeText(1057314872, 6, null));
                try
                {
                    image = GenericFunctions.ByteArrayToBitmap(buffer);
                }
                catch (Exception)
                {
                    image = null;
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145125520, null, 0));
                }
            }
            else if (logoType == LogoItem.LogoType.RST)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeTextWide(689606250, 8, 8L));
                try
                {
                    // Raster data carries no dimensions of its own, so the width and height from
                    // the size field are passed along.
                    image = GenericFunctions.RstByteArrayToBitmap(buffer, sizeX, sizeY);
                }
                catch (Exception)
                {
                    image = null;
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145125527, null, 7));
                }
            }

            info = this.ListFields[index++];
            if (info.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 7, 1553387782));
                if (image != null)
                {
                    image.Dispose();
                }
                return null;
            }
            // Only the low byte of the sum is compared; field checksums 0x12, 0xF0 and 0x20 add to
            // 0x122, so the last field must hold 0x22 (34).
            if (info.FieldValueInt != (long)(checksum & 0xffL))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(3, '¥', 13, 1812920891));
                if (image != null)
                {
                    image.Dispose();
                }
                return null;
            }

            LogoItem logo = new LogoItem();
            logo.LogoId = logoId;
            logo.Type = logoType;
            logo.Filename = fileName;
            logo.LogoSizeX = sizeX;
            logo.LogoSizeY = sizeY;
            // The image is passed by reference and may be replaced by a 24-bit RGB copy before it
            // is stored.
            GenericGraphicTools.ToFormat24bppRgb(ref image);
            logo.LogoImage = image;

            // A name such as "D:logo.bmp" marks external storage and is stored as "logo.bmp".
            // Another letter, as in "C:logo.bmp", only loses its prefix and keeps the default
            // storage. A bare "D:" fails the length test and is kept unchanged.
            if (fileName != null && fileName.Length > 2 && fileName[1] == ':')
            {
                if (fileName[0] == 'd' || fileName[0] == 'D')
                {
                    logo.Storage = LogoItem.LogoStorage.EXTERNAL;
                }
                logo.Filename = fileName.Substring(2);
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(7, '\u0016', 10, 1812918827));
            return logo;
        }
    }
}
