/*
 * Parses one module header out of an upgrade file buffer, then copies that module's payload bytes.
 * ExtractHeaderInfo reads fixed offsets after the given position and logs each value as it goes.
 * It reads one ASCII id character mapped to PSWMODULEID, a module number byte, a total-modules
 * byte, a big-endian 32-bit start address and a big-endian 32-bit size. Only for SOFTWARE modules
 * does it also read a 16-bit bank count and a 24-bit bank size. ExtractDataBuffer relies on the
 * address and size stored by that call, so the two must run in that order on the same instance.
 */
using System;
using System.Text;
using System.Windows;
using Custom;
using Custom.Tools;
using Custom.Tools.APIProxy.Message;
using TelveBex.Tools;
using TelveBex.Communication;
using TelveBex.Models;
using TelveBex.Views;
using TelveBex.Windows;
using TelveBex.Models.ToolsItems;
using PrinterUpgrade;
using XamlGeneratedNamespace;
namespace TelveBex
{
    public class PSWHeaderModule : PSWHeader
    {
        public static string[] HeaderMarker = new string[] { BlackmarkAutosetTag.DecryptString(13L, 1070616022, 7, 7) };
        /// <summary>
        /// The id character is mapped to one of these values. UNKNOWN is the fallback when the
        /// character matches none of the compared strings, and only SOFTWARE changes how many
        /// header bytes are read.
        /// </summary>
        public enum PSWMODULEID
        {
            FONT = 0,
            FONT_PROP = 1,
            DATA = 2,
            USBLOADER = 3,
            BOOTLOADER = 4,
            UNKNOWN = 5,
            SOFTWARE = 6,
            LOGOS = 7
        };
        private PSWMODULEID moduleId;
        private string moduleIdText;
        private int numModule;
        private int totModules;
        private ulong addrStart;
        private ulong moduleSize;
        private byte[] dataBuffer;
        /// <summary>
        /// Bank count and bank size are filled only for SOFTWARE modules; ExtractHeaderInfo sets
        /// both to 0 for every other type.
        /// </summary>
        private int numBank;
        private ulong bankDim;
        public PSWMODULEID modModuleID
        {
            get
            {
                return moduleId;
            }
            set
            {
                moduleId = value;
            }
        }
        public string strModuleID
        {
            get
            {
                return moduleIdText;
            }
            set
            {
                moduleIdText = value;
            }
        }
        public int iNumModule
        {
            get
            {
                return numModule;
            }
            set
            {
                numModule = value;
            }
        }
        public int iTotModules
        {
            get
            {
                return totModules;
            }
            set
            {
                totModules = value;
            }
        }
        public ulong uiAddrStart
        {
            get
            {
                return addrStart;
            }
            set
            {
                addrStart = value;
            }
        }
        public ulong uiModuleSize
        {
            get
            {
                return moduleSize;
            }
            set
            {
                moduleSize = value;
            }
        }
        public byte[] bDataBuffer
        {
            get
            {
                return dataBuffer;
            }
            set
            {
                dataBuffer = value;
            }
        }
        public int iNumBank
        {
            get
            {
                return numBank;
            }
            set
            {
                numBank = value;
            }
        }
        public ulong uiBankDim
        {
            get
            {
                return bankDim;
            }
            set
            {
                bankDim = value;
            }
        }
        /// <summary>
        /// C:TOR
        /// </summary>
        public PSWHeaderModule()
        {
            // Marks the instance as a module header through the inherited HeaderType.
            HeaderType = HTYPE.MODULE;
        }
        /// <summary>
        /// Extract all information related to the current module.
        /// </summary>
        /// <param name="bBuffer">buffer from where all information will be extracted</param>
        /// <param name="iPosition">position in the buffer where extraction will start</param>
        /// <param name="bExtraInformationAvailable">used in the caller</param>
        /// <returns>0</returns>
        public override int ExtractHeaderInfo(byte[] bBuffer, int iPosition, ref bool bExtraInformationAvailable)
        {
            // The byte at the incoming position is skipped, and the id character sits one byte
            // after it. iPosition is passed by value, so the caller's position does not advance,
            // and bExtraInformationAvailable is never written here.
            iPosition++;
            // Exactly one byte is decoded as ASCII, so a byte above 127 becomes '?'.
            strModuleID = Encoding.ASCII.GetString(bBuffer, iPosition, 1);
            // The comparisons run in order and the first match wins; if nothing matches, the type
            // is UNKNOWN.
            if (BlackmarkAutosetTag.AreStringsEqual<string, string>(strModuleID, GeneratedInternalTypeHelper.DecodeString(5, 1734062166, null), 1001, 983))
            {
                modModuleID = PSWMODULEID.FONT;
            }
            else if (BlackmarkAutosetTag.AreStringsEqual<string, string>(strModuleID, GeneratedInternalTypeHelper.DecodeString(5, 1734063280, null), 633, 583))
            {
                modModuleID = PSWMODULEID.FONT_PROP;
            }
            else if (BlackmarkAutosetTag.AreStringsEqual<string, string>(strModuleID, UiHelpers.DecodeString(null, 4, 1108684504), 198, 248))
            {
                modModuleID = PSWMODULEID.USBLOADER;
            }
            else if (BlackmarkAutosetTag.AreStringsEqual<string, string>(strModuleID, ConsoleManager.DecodeTextWide(689603158, 0, 7L), 845, 883))
            {
                modModuleID = PSWMODULEID.BOOTLOADER;
            }
            else if (BlackmarkAutosetTag.AreStringsEqual<string, string>(strModuleID, ConsoleManager.DecodeTextObject(1145123407, null, 8), 617, 599))
            {
                modModuleID = PSWMODULEID.DATA;
            }
            else if (BlackmarkAutosetTag.AreStringsEqual<string, string>(strModuleID, SetDateTimeTag.DecodeNameString(3, 782118732, null, typeof(SelLoadSaveFieldsWindow.DEFAULTFIELD)), 543, 545))
            {
                modModuleID = PSWMODULEID.SOFTWARE;
            }
            else if (BlackmarkAutosetTag.AreStringsEqual<string, string>(strModuleID, ConsoleManager.DecodeText(1057313518, 5, null), 909, 947))
            {
                modModuleID = PSWMODULEID.LOGOS;
            }
            else
            {
                modModuleID = PSWMODULEID.UNKNOWN;
            }
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, App.ConcatPair<object, object>(SetDateTimeTag.DecodeString(null, 4, 40854078, null), modModuleID, 'Ə', 'ƭ'));

            iPosition++;
            // Module number and total count are single unsigned bytes, so each lies in 0 to 255.
            iNumModule = bBuffer[iPosition];
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, App.ConcatPair<object, object>(SetDateTimeTag.DecodeString(null, 4, 40854222, null), iNumModule, 'ö', 'Ô'));

            iPosition++;
            iTotModules = bBuffer[iPosition];
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, App.ConcatPair<object, object>(SetDateTimeTag.DecodeString(null, 5, 40854232, null), iTotModules, 'Ǵ', 'ǖ'));

            iPosition++;
            // Reads four bytes, most significant first: bytes 00 01 02 03 give 0x00010203, which
            // is 66051.
            uiAddrStart = (ulong)(((uint)bBuffer[iPosition] << 24)
                              | ((uint)bBuffer[iPosition + 1] << 16)
                              | ((uint)bBuffer[iPosition + 2] << 8)
                              | ((uint)bBuffer[iPosition + 3]));
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, App.ConcatPair<object, object>(UiHelpers.DecodeString(null, 1, 1108684598), uiAddrStart, 'ͬ', '͎'));

            // Skips the four address bytes so the size starts right after them, read in the same
            // byte order.
            iPosition += 4;
            uiModuleSize = (ulong)(((uint)bBuffer[iPosition] << 24)
                          | ((uint)bBuffer[iPosition + 1] << 16)
                          | ((uint)bBuffer[iPosition + 2] << 8)
                          | ((uint)bBuffer[iPosition + 3]));
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, App.ConcatPair<object, object>(GeneratedInternalTypeHelper.DecodeString(2, 1734063291, null), uiModuleSize, 'Ɍ', 'ɮ'));

            // Now past the size field: from the skipped byte, a non-software header spans 12 bytes
            // and a software one adds 5 more.
            iPosition += 4;
            if (modModuleID == PSWMODULEID.SOFTWARE)
            {
                // Bank count is a big-endian 16-bit value: bytes 01 00 give 256.
                iNumBank = (bBuffer[iPosition] << 8) | bBuffer[iPosition + 1];
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, App.ConcatPair<object, object>(SetDateTimeTag.DecodeString(null, 7, 40859729, null), iNumBank, 'ω', 'ϫ'));

                iPosition += 2;
                // Bank size is a big-endian value built from the three bytes after the count: 00
                // 10 00 gives 4096.
                uiBankDim = (ulong)(((int)bBuffer[iPosition] << 16)
                                | ((int)bBuffer[iPosition + 1] << 8)
                                | ((int)bBuffer[iPosition + 2]));
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeText(1057313517, 2, null) + uiBankDim);
            }
            else
            {
                // Zeroing means a non-software module never reports bank data, even on an instance
                // that parsed a software module before.
                iNumBank = 0;
                uiBankDim = 0;
            }
            // Always returns 0. A buffer too short for these reads surfaces as an
            // IndexOutOfRangeException from the array indexing, not through the return value.
            return 0;
        }
        /// <summary>
        /// Extract all module's data informations first address in the buffer is passed
        /// </summary>
        /// <param name="bBuffer">buffer where all informations are read</param>
        /// <param name="iStartDataFromFile">position where data starts in the file</param>
        /// <returns>0</returns>
        public override int ExtractDataBuffer(byte[] bBuffer, int iStartDataFromFile)
        {
            // The stored start address is a file position, and subtracting where the buffer starts
            // in the file gives the index into bBuffer. Example: address 0x300 with data starting
            // at 0x100 gives offset 512.
            long lSourceOffset = (long)uiAddrStart - iStartDataFromFile;
            // Rejects a null buffer, an address before the buffer start, an offset past its end,
            // or a size longer than the bytes left after the offset. With a 1000-byte buffer and
            // offset 512, any size above 488 throws.
            if (bBuffer == null
                || lSourceOffset < 0
                || lSourceOffset > bBuffer.Length
                || uiModuleSize > (ulong)(bBuffer.Length - lSourceOffset))
            {
                throw new ArgumentOutOfRangeException("bBuffer");
            }
            // Each call allocates a fresh array that replaces any earlier payload; a size of 0
            // gives an empty array.
            bDataBuffer = new byte[uiModuleSize];
            // Copies uiModuleSize bytes from the computed offset into the start of the new array.
            TelveBex.Views.Cell.CopyArray<Array, Array>(bBuffer, lSourceOffset, bDataBuffer, 0L, (long)uiModuleSize, 362, 'ĺ');
            return 0;
        }
    }
}
