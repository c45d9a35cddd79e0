/*
 * Builds the byte frames sent to a printer as static arrays and as builder methods that assemble a
 * fresh List<byte> per call and return it as an array. Most printer commands start with 0x1F 0xFF
 * and one opcode byte. Parameters follow as UTF-8 text between '<' and '>', mostly in hex. Bulk
 * binary data goes between a begin and an end marker. Write commands end with a field holding the
 * low byte of ManageBuffers.CalcChecksum over the bytes before it, and optional-feature writes
 * encrypt that body through CommFeaturesData.EncryptBuffer. Builders that take a ProtocollVersion
 * produce a frame only for version 100, and most builders log their progress through StatusLogger.
 */
using TelveBex.CommunicationPorts;
using TelveBex.Models;
using TelveBex.Tools;
using PrinterUpgrade;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TelveBex.Communication
{
    /// <summary>
    /// Класс содержит список команд для связи 
    /// с принтером
    /// </summary>
    public static class Commands
    {
        #region define commands frame

        /// <summary>
        /// Single control bytes are kept as arrays so they can be handed straight to
        /// List&lt;byte&gt;.AddRange, like the longer frames.
        /// </summary>
        public static byte[] Cmd_STX = new byte[] { (byte)'\x02' };
        public static byte[] Cmd_ETX = new byte[] { (byte)'\x03' };
        public static byte[] Cmd_ACK = new byte[] { (byte)'\x06' };
        public static byte[] Cmd_NACK = new byte[] { (byte)'\x15' };
        /// <summary>
        /// Each two-byte end sequence ends with 0x03. Its first byte has the same value as
        /// Cmd_ETField, Cmd_ACK, Cmd_NACK and Cmd_ETString, in that order.
        /// </summary>
        public static byte[] Cmd_ETX_WAY1 = new byte[] { (byte)'\x3e', (byte)'\x03' };
        public static byte[] Cmd_ETX_WAY2 = new byte[] { (byte)'\x06', (byte)'\x03' };
        public static byte[] Cmd_ETX_WAY3 = new byte[] { (byte)'\x15', (byte)'\x03' };
        public static byte[] Cmd_ETX_WAY4 = new byte[] { (byte)'\x00', (byte)'\x03' };
        /// <summary>
        /// Every parameter of the 1F FF family is written as text between these two bytes, so an ID
        /// of 0x2A becomes the six bytes of "&lt;002A&gt;".
        /// </summary>
        public static byte[] Cmd_STField = new byte[] { (byte)'<' };
        public static byte[] Cmd_ETField = new byte[] { (byte)'>' };
        /// <summary>
        /// A zero byte. The builders below write 0x00 literally after file names rather than adding
        /// this array, and both produce the same byte.
        /// </summary>
        public static byte[] Cmd_ETString = new byte[] { (byte)'\x00' };

        // <<non esc-pos protocol>>
        public static byte[] Cmd_DataBytesBegin = Encoding.UTF8.GetBytes("%%缓存%B");
        /// <summary>
        /// The begin and end markers differ only in their final ASCII letter. They are UTF-8
        /// encoded, so each non-ASCII character takes several bytes and the marker length is a byte
        /// count, not a character count. Binary payloads go between these markers rather than in
        /// '&lt;' '&gt;' fields, because a '&gt;' byte inside such data would otherwise look like a
        /// field end.
        /// </summary>
        public static byte[] Cmd_DataBytesEnd = Encoding.UTF8.GetBytes("%%缓存%E");
        
        /// <summary>
        /// Common Table
        /// </summary>
        public static byte[] Cmd_CommandCAN = {
                                                (byte)'\x18'
                                              };
        /// <summary>
        /// These queries use a three-byte form outside the 1F FF family. GetGSI and GetGSIFF differ
        /// only in their last byte.
        /// </summary>
        public static byte[] Cmd_CommandGetGSI =    {
                                                (byte)'\x1d', (byte)'\x49', (byte)'\x01'
                                              };
        public static byte[] Cmd_CommandGetGSIFF =  {
                                                (byte)'\x1d', (byte)'\x49', (byte)'\xff'
                                              };
        public static byte[] Cmd_CommandGetFWREL =  {
                                                (byte)'\x1d', (byte)'\x49', (byte)'\x03'
                                              };

        /// <summary>
        /// Seven bytes whose middle four sit between '&lt;' (0x3C) and '&gt;' (0x3E), the same
        /// delimiters the builders use for fields.
        /// </summary>
        public static byte[] Cmd_CommandSetESCPOSProt = {
                                                (byte)'\x1c', (byte)'\x3c', 
                                                (byte)'\x45', (byte)'\x50', (byte)'\x4f', (byte)'\x53',
                                                (byte)'\x3E'
                                              };
        /// <summary>
        /// Every command from here to the blackmark group begins with 0x1F 0xFF and is told apart
        /// by its third byte. This one carries no fields.
        /// </summary>
        public static byte[] Cmd_CommandGetProtVer =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x01'
                                              };
        /// <summary>
        /// Returns the shared static array itself, not a copy. A caller that writes into the result
        /// therefore changes the command for every later caller, and the other parameterless
        /// getters below behave the same way.
        /// </summary>
        public static byte[] GetCommand_GetProtocolVersion()
        {
            return Cmd_CommandGetProtVer;
        }
        public static byte[] Cmd_CommandGetHeaderSetup =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x02'
                                              };
        /// <summary>
        /// Only protocol version 100 has a frame here. Versions 101, 102 and any other value return
        /// null, so callers must check for null before sending.
        /// </summary>
        public static byte[] GetCommand_GetHeaderSetup(ProtocollVersion protVer)
        {
            // protVer must not be null, because reading Version on a null reference throws
            // NullReferenceException.
            switch (protVer.Version)
            {
                case 100:
                    // protocol version 1.00
                    return Cmd_CommandGetHeaderSetup;
                // The labels 101 and 102 only fall through to default, so they give the same
                // result as an unknown version.
                case 101:
                case 102:
                default:
                    return null;
            }
        }
        public static byte[] Cmd_CommandGetIDList =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x03'
                                              };
        /// <summary>
        /// This follows the same version gate as the header query: it returns the shared array for
        /// version 100 and null otherwise.
        /// </summary>
        public static byte[] GetCommand_GetIDList(ProtocollVersion protVer)
        {
            switch (protVer.Version)
            {
                case 100:
                    // protocol version 1.00
                    return Cmd_CommandGetIDList;
                case 101:
                case 102:
                default:
                    return null;
            }
        }
        public static byte[] Cmd_CommandGetIDInfo =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x04'
                                              };
        /// <summary>
        /// Builds opcode 0x04 followed by one field holding Id in upper-case hex with at least four
        /// digits. Id 0x2A gives 1F FF 04 and then "&lt;002A&gt;", while 0x12345 gives
        /// "&lt;12345&gt;" because X04 only pads and never truncates. Unlike the header and ID-list
        /// getters, an unsupported version yields an empty array, not null.
        /// </summary>
        public static byte[] GetCommand_GetIDInformation(ProtocollVersion protVer, ulong Id)
        {
            List<byte> CMD = new List<byte>();
            // Every text field this method writes is upper-case hex, so UTF-8 turns each character
            // into exactly one byte.
            var cds = new UTF8Encoding();

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Create Get ID Info");
            // The log prints Id with eight digits while the frame uses a minimum of four, so 0x2A
            // is logged as 0000002A but sent as 002A.
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format("Create Get ID Info for ID = {0:X8}", Id));

            switch (protVer.Version)
            {
                case 100:
                    // protocol version 1.00
                    CMD.AddRange(Cmd_CommandGetIDInfo);
                    CMD.AddRange(Cmd_STField);
                    var strCellVal = Id.ToString("X04");
                    CMD.AddRange(cds.GetBytes(strCellVal));
                    CMD.AddRange(Cmd_ETField);

                    break;
                case 101:
                case 102:
                default:
                    break;
            }
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Successfully created Get ID Info");

            // For any version other than 100 nothing has been added, so ToArray returns a
            // zero-length array.
            return CMD.ToArray();
        }

        public static byte[] Cmd_CommandSetIDValue =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x05'
                                              };
        public static byte[] Cmd_CommandSetAllValuesOnPrinter =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x06'
                                              };
        /// <summary>
        /// This is a fieldless command under the same version gate: version 100 gets the shared
        /// opcode 0x06 array and every other version gets null.
        /// </summary>
        public static byte[] GetCommand_SetAllValuesOnPrinter(ProtocollVersion protVer)
        {
            switch (protVer.Version)
            {
                case 100:
                    // protocol version 1.00
                    return Cmd_CommandSetAllValuesOnPrinter;
                case 101:
                case 102:
                default:
                    return null;
            }
        }

        public static byte[] Cmd_CommandPrnReset =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x07'
                                              };
        /// <summary>
        /// The parameterless getters from here on take no ProtocollVersion, so they return their
        /// frame whatever version the printer reports.
        /// </summary>
        public static byte[] GetCommand_PrnReset()
        {
            return Cmd_CommandPrnReset;
        }
        public static byte[] Cmd_CommandGetPrnLifeInfo =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x20'
                                              };
        public static byte[] GetCommand_CommandGetPrnLifeInfo()
        {
            return Cmd_CommandGetPrnLifeInfo;
        }
        public static byte[] Cmd_CommandGetPrnDeviceInfo =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x21'
                                              };
        public static byte[] GetCommand_CommandGetPrnDeviceInfo()
        {
            return Cmd_CommandGetPrnDeviceInfo;
        }
        public static byte[] Cmd_CommandGetPrnHeadInfo =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x23'
                                              };
        public static byte[] GetCommand_CommandGetPrnHeadInfo()
        {
            return Cmd_CommandGetPrnHeadInfo;
        }
        public static byte[] Cmd_CommandGetDeviceSN =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x24'
                                              };
        public static byte[] GetCommand_CommandGetDeviceSN()
        {
            return Cmd_CommandGetDeviceSN;
        }

        /// <summary>
        /// Opcode 0x28 carries no fields. Its getter returns the shared array like the other
        /// parameterless getters.
        /// </summary>
        public static byte[] Cmd_CommandDataAvailable =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x28'
                                              };
        public static byte[] GetCommand_GetDataAvailable()
        {
            return Cmd_CommandDataAvailable;
        }

        public static byte[] Cmd_CommandGetScodes =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x29'
                                              };

        public static byte[] GetCommand_GetScodes()
        {
            return Cmd_CommandGetScodes;
        }

        public static byte[] Cmd_CommandGetLogosType =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x30'
                                              };
        /// <summary>
        /// Logo queries 0x30 and 0x31 follow the same version gate as the header query and return
        /// null outside version 100.
        /// </summary>
        public static byte[] GetCommand_GetLogosType(ProtocollVersion protVer)
        {
            switch (protVer.Version)
            {
                case 100:
                    // protocol version 1.00
                    return Cmd_CommandGetLogosType;
                case 101:
                case 102:
                default:
                    return null;
            }
        }

        public static byte[] Cmd_CommandGetLogosIDList =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x31'
                                              };
        public static byte[] GetCommand_GetLogosIDList(ProtocollVersion protVer)
        {
            switch (protVer.Version)
            {
                case 100:
                    // protocol version 1.00
                    return Cmd_CommandGetLogosIDList;
                case 101:
                case 102:
                default:
                    return null;
            }
        }
        public static byte[] Cmd_CommandGetIDLogo =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x32'
                                              };
        /// <summary>
        /// This uses the same layout as GetCommand_GetIDInformation with opcode 0x32. Here an
        /// unsupported version returns null instead of an empty array, and that early return skips
        /// the closing log entry.
        /// </summary>
        public static byte[] GetCommand_GetIDLogo(ProtocollVersion protVer, ulong Id)
        {
            List<byte> CMD = new List<byte>();
            var cds = new UTF8Encoding();

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Create Get ID Logo");
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format("Create Get ID Logo for ID = {0:X8}", Id));

            switch (protVer.Version)
            {
                case 100:
                    // protocol version 1.00
                    CMD.AddRange(Cmd_CommandGetIDLogo);
                    CMD.AddRange(Cmd_STField);
                    // X04 sets a minimum width of four hex digits, so IDs above 0xFFFF produce
                    // longer fields.
                    var strCellVal = Id.ToString("X04");
                    CMD.AddRange(cds.GetBytes(strCellVal));
                    CMD.AddRange(Cmd_ETField);

                    break;
                case 101:
                case 102:
                default:
                    return null;
            }
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Successfully created Get ID Logo");

            return CMD.ToArray();
        }

        public static byte[] Cmd_CommandSetIDLogo =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x33'
                                              };
        /// <summary>
        /// Builds opcode 0x33 and then, in order: the Id field (hex, at least four digits), the
        /// LogoType field, the file name as UTF-8 ended by a 0x00 byte, the caller's image-size
        /// text as a field, the bitmap byte count as eight hex digits, the raw bitmap, and a
        /// checksum field. A 1500-byte bitmap gives the length field "&lt;000005DC&gt;". Other
        /// versions return an empty array.
        /// </summary>
        public static byte[] GetCommand_SetIDLogoBMP(ProtocollVersion protVer, ulong Id, LogoItem.LogoType LogoType, string strFilename, string strLogoImgSize, byte[] bBMPDataBuffer)
        {
            List<byte> CMD = new List<byte>();
            var cds = new UTF8Encoding();

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Create SetIDLogo Cmd");
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format("Create SetIDLogo Cmd for ID = {0:X8}", Id));

            switch (protVer.Version)
            {
                case 100:
                    // protocol version 1.00
                    CMD.AddRange(Cmd_CommandSetIDLogo);
                    CMD.AddRange(Cmd_STField);
                    var strCellVal = Id.ToString("X04");
                    CMD.AddRange(cds.GetBytes(strCellVal));
                    CMD.AddRange(Cmd_ETField);
                    CMD.AddRange(Cmd_STField);
                    // Enum ToString sends the member name, or the decimal number if the value has
                    // no named member. Renaming a LogoType member therefore changes the bytes on
                    // the wire.
                    strCellVal = LogoType.ToString();
                    CMD.AddRange(cds.GetBytes(strCellVal));
                    CMD.AddRange(Cmd_ETField);
                    // The file name is not wrapped in '<' '>'. The 0x00 written next marks its
                    // end. A null strFilename makes Encoding.GetBytes throw ArgumentNullException.
                    CMD.AddRange(cds.GetBytes(strFilename));
                    CMD.Add(0x00);
                    CMD.AddRange(Cmd_STField);
                    // strLogoImgSize is copied as given. This method neither formats nor checks
                    // it.
                    CMD.AddRange(cds.GetBytes(strLogoImgSize));
                    CMD.AddRange(Cmd_ETField);
                    CMD.AddRange(Cmd_STField);
                    // The length is the bitmap's byte count as exactly eight hex digits for any
                    // array up to 0xFFFFFFFF bytes, e.g. 1500 becomes 000005DC.
                    strCellVal = bBMPDataBuffer.Length.ToString("X08");
                    CMD.AddRange(cds.GetBytes(strCellVal));
                    CMD.AddRange(Cmd_ETField);

                    // The raw bitmap bytes follow the length field directly, with no begin or end
                    // markers, so that length field is the only size information in the frame.
                    CMD.AddRange(bBMPDataBuffer);  // inner data

                    // The checksum covers every byte built so far, opcode and bitmap included,
                    // passed to CalcChecksum as bounds 0 and Count - 1. It must stay the last
                    // step, because anything appended after it would not be covered.
                    ulong uChecksum = ManageBuffers.CalcChecksum(CMD.ToArray(),
                                                                 0,
                                                                 (ulong)CMD.Count - 1);
                    CMD.AddRange(Cmd_STField);
                    // Only the low eight bits go on the wire, as two upper-case hex digits: a sum
                    // of 0x1F3 is sent as "<F3>".
                    strCellVal = string.Format("{0:X02}", uChecksum & 0xFF);
                    CMD.AddRange(cds.GetBytes(strCellVal));
                    CMD.AddRange(Cmd_ETField);

                    break;
                case 101:
                case 102:
                default:
                    break;
            }
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Successfully created SetIDLogo Cmd");

            return CMD.ToArray();
        }

        public static byte[] Cmd_CommandPrintPreviewLogo =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x34'
                                              };
        /// <summary>
        /// Uses the same layout as GetCommand_SetIDLogoBMP under opcode 0x34, minus the leading Id
        /// field: type, zero-terminated file name, size text, eight-digit hex length, raw bitmap
        /// and checksum. Versions other than 100 give an empty array.
        /// </summary>
        public static byte[] GetCommand_PrintPreviewLogoBMP(ProtocollVersion protVer, LogoItem.LogoType LogoType, string strFilename, string strLogoImgSize, byte[] bBMPDataBuffer)
        {
            List<byte> CMD0 = new List<byte>();
            var cds = new UTF8Encoding();

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Create PrntPreview Cmd");
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Create PrntPreview Cmd for Logotyp");

            switch (protVer.Version)
            {
                case 100:
                    // protocol version 1.00
                    CMD0.AddRange(Cmd_CommandPrintPreviewLogo);
                    CMD0.AddRange(Cmd_STField);
                    // The logo type is sent by its enum name, exactly as in the set-logo builder,
                    // so the two frames share that field's spelling.
                    CMD0.AddRange(cds.GetBytes(LogoType.ToString()));
                    CMD0.AddRange(Cmd_ETField);
                    CMD0.AddRange(cds.GetBytes(strFilename));
                    CMD0.Add(0x00);
                    CMD0.AddRange(Cmd_STField);
                    CMD0.AddRange(cds.GetBytes(strLogoImgSize));
                    CMD0.AddRange(Cmd_ETField);
                    CMD0.AddRange(Cmd_STField);
                    var strCellVal = bBMPDataBuffer.Length.ToString("X08");
                    CMD0.AddRange(cds.GetBytes(strCellVal));
                    CMD0.AddRange(Cmd_ETField);

                    CMD0.AddRange(bBMPDataBuffer);  // inner data

                    // As in the set-logo builder, the checksum spans opcode through bitmap and is
                    // appended as the final field.
                    ulong uChecksum = ManageBuffers.CalcChecksum(CMD0.ToArray(),
                                                                 0,
                                                                 (ulong)CMD0.Count - 1);
                    CMD0.AddRange(Cmd_STField);
                    strCellVal = string.Format("{0:X02}", uChecksum & 0xFF);
                    CMD0.AddRange(cds.GetBytes(strCellVal));
                    CMD0.AddRange(Cmd_ETField);

                    break;
                case 101:
                case 102:
                default:
                    break;
            }
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Successfully created PrntPreview Cmd");

            return CMD0.ToArray();
        }

        public static byte[] Cmd_DeleteLogo =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x35'
                                              };

        public static byte[] Cmd_DeleteAllLogos =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x36'
                                              };
        /// <summary>
        /// A fieldless command. Callers get the shared array, so they must not modify it.
        /// </summary>
        public static byte[] GetCommand_DeleteAllLogos()
        {
            return Cmd_DeleteAllLogos;
        }

        public static byte[] Cmd_CommandModulesList =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x40'
                                              };
        /// <summary>
        /// Module queries 0x40 and 0x41 carry no fields and have no version gate.
        /// </summary>
        public static byte[] GetCommand_GetModulesList()
        {
            return Cmd_CommandModulesList;
        }

        public static byte[] Cmd_CommandModulesSupported =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x41'
                                              };
        public static byte[] GetCommand_GetModulesSupported()
        {
            return Cmd_CommandModulesSupported;
        }

        public static byte[] Cmd_CommandToolsSupported =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x50'
                                              };
        public static byte[] GetCommand_GetToolsSupported()
        {
            return Cmd_CommandToolsSupported;
        }

        /// <summary>
        /// This opcode heads the frames built by GetCommand_ExecTool at the end of the class.
        /// </summary>
        public static byte[] Cmd_CommandToolsExec =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x51'
                                              };
        public static byte[] Cmd_CommandModuleFont =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x60'
                                              };
        public static byte[] GetCommand_GetModuleFont()
        {
            return Cmd_CommandModuleFont;
        }

        /// <summary>
        /// Opcodes 0x61 to 0x66 form the advanced-font group. Their builders put a type keyword
        /// (TTF_FILENAME, TTF_ID or SOFTFONTS_ID) in the first field, and none of them checks a
        /// protocol version.
        /// </summary>
        public static byte[] Cmd_GetAFontSupported =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x61'
                                              };
        public static byte[] Cmd_GetAFontList =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x62'
                                              };
        public static byte[] Cmd_DeleteSingleAFont =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x63'
                                              };
        public static byte[] Cmd_DeleteAllAFont =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x64'
                                              };
        public static byte[] Cmd_GetAFont =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x65'
                                              };
        public static byte[] Cmd_SetAFont =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x66'
                                              };

        public static byte[] GetCommand_GetAdvancedFontsSupported()
        {
            return Cmd_GetAFontSupported;
        }
        /// <summary>
        /// TTF_ID gives 1F FF 62 followed by "&lt;TTF_ID&gt;". An AFontsType outside the three
        /// handled values leaves an empty "&lt;&gt;" field instead of failing.
        /// </summary>
        public static byte[] GetCommand_GetAdvancedFontsList(AFontsDataInfo.AFontsType aft)
        {
            List<byte> CMD = new List<byte>();
            var cds = new UTF8Encoding();

            CMD.AddRange(Cmd_GetAFontList);
            CMD.AddRange(Cmd_STField);
            switch (aft)
            {
                case AFontsDataInfo.AFontsType.TTF_FILENAME:
                    CMD.AddRange(cds.GetBytes("TTF_FILENAME"));
                    break;
                case AFontsDataInfo.AFontsType.TTF_ID:
                    CMD.AddRange(cds.GetBytes("TTF_ID"));
                    break;
                case AFontsDataInfo.AFontsType.SOFTFONTS_ID:
                    CMD.AddRange(cds.GetBytes("SOFTFONTS_ID"));
                    break;
                default:
                    break;
            }
            CMD.AddRange(Cmd_ETField);

            return CMD.ToArray();
        }
        /// <summary>
        /// Writes the type keyword field and then the identifier field, both wrapped in '&lt;'
        /// '&gt;' for every type. This includes TTF_FILENAME, unlike the get and set builders,
        /// where a file name is zero-terminated. strIdentify must not be null, because
        /// Encoding.GetBytes throws ArgumentNullException on a null string.
        /// </summary>
        public static byte[] GetCommand_DeleteAdvancedFont(AFontsDataInfo.AFontsType aft, string strIdentify)
        {
            List<byte> CMD = new List<byte>();
            var cds = new UTF8Encoding();

            CMD.AddRange(Cmd_DeleteSingleAFont);
            CMD.AddRange(Cmd_STField);
            switch (aft)
            {
                case AFontsDataInfo.AFontsType.TTF_FILENAME:
                    CMD.AddRange(cds.GetBytes("TTF_FILENAME"));
                    break;
                case AFontsDataInfo.AFontsType.TTF_ID:
                    CMD.AddRange(cds.GetBytes("TTF_ID"));
                    break;
                case AFontsDataInfo.AFontsType.SOFTFONTS_ID:
                    CMD.AddRange(cds.GetBytes("SOFTFONTS_ID"));
                    break;
                default:
                    break;
            }
            CMD.AddRange(Cmd_ETField);
            CMD.AddRange(Cmd_STField);
            CMD.AddRange(cds.GetBytes(strIdentify));
            CMD.AddRange(Cmd_ETField);

            return CMD.ToArray();
        }
        /// <summary>
        /// The field layout depends on the type. For TTF_FILENAME the identifier follows the
        /// keyword field as bare UTF-8 ended by 0x00; for the two ID types it is a '&lt;' '&gt;'
        /// field. An unhandled type sends only the three opcode bytes.
        /// </summary>
        public static byte[] GetCommand_GetAdvancedFont(AFontsDataInfo.AFontsType aft, string strIdentify)
        {
            List<byte> CMD = new List<byte>();
            var cds = new UTF8Encoding();

            CMD.AddRange(Cmd_GetAFont);
            switch (aft)
            {
                case AFontsDataInfo.AFontsType.TTF_FILENAME:
                    CMD.AddRange(Cmd_STField);
                    CMD.AddRange(cds.GetBytes("TTF_FILENAME"));
                    CMD.AddRange(Cmd_ETField);
                    // File names may contain non-ASCII characters, which UTF-8 writes as several
                    // bytes each. The zero byte, not a length, marks where the name ends.
                    CMD.AddRange(cds.GetBytes(strIdentify));
                    CMD.Add(0x00);
                    break;
                case AFontsDataInfo.AFontsType.TTF_ID:
                    CMD.AddRange(Cmd_STField);
                    CMD.AddRange(cds.GetBytes("TTF_ID"));
                    CMD.AddRange(Cmd_ETField);
                    CMD.AddRange(Cmd_STField);
                    CMD.AddRange(cds.GetBytes(strIdentify));
                    CMD.AddRange(Cmd_ETField);
                    break;
                case AFontsDataInfo.AFontsType.SOFTFONTS_ID:
                    CMD.AddRange(Cmd_STField);
                    CMD.AddRange(cds.GetBytes("SOFTFONTS_ID"));
                    CMD.AddRange(Cmd_ETField);
                    CMD.AddRange(Cmd_STField);
                    CMD.AddRange(cds.GetBytes(strIdentify));
                    CMD.AddRange(Cmd_ETField);
                    break;
                default:
                    break;
            }

            return CMD.ToArray();
        }
        /// <summary>
        /// Writes the same type and identifier prefix as GetCommand_GetAdvancedFont under opcode
        /// 0x66. Then come the font size field, the font bytes between the data markers, and a
        /// checksum field over everything before it. The checksum is always computed, even for an
        /// unhandled type.
        /// </summary>
        public static byte[] GetCommand_SetAdvancedFont(AFontsDataInfo.AFontsType aft, string strIdentify, byte[] bBufferFontFile)
        {
            List<byte> CMD = new List<byte>();
            var cds = new UTF8Encoding();

            CMD.AddRange(Cmd_SetAFont);
            switch (aft)
            {
                case AFontsDataInfo.AFontsType.TTF_FILENAME:
                    CMD.AddRange(Cmd_STField);
                    CMD.AddRange(cds.GetBytes("TTF_FILENAME"));
                    CMD.AddRange(Cmd_ETField);
                    CMD.AddRange(cds.GetBytes(strIdentify));
                    CMD.Add(0x00);
                    break;
                case AFontsDataInfo.AFontsType.TTF_ID:
                    CMD.AddRange(Cmd_STField);
                    CMD.AddRange(cds.GetBytes("TTF_ID"));
                    CMD.AddRange(Cmd_ETField);
                    CMD.AddRange(Cmd_STField);
                    CMD.AddRange(cds.GetBytes(strIdentify));
                    CMD.AddRange(Cmd_ETField);
                    break;
                case AFontsDataInfo.AFontsType.SOFTFONTS_ID:
                    CMD.AddRange(Cmd_STField);
                    CMD.AddRange(cds.GetBytes("SOFTFONTS_ID"));
                    CMD.AddRange(Cmd_ETField);
                    CMD.AddRange(Cmd_STField);
                    CMD.AddRange(cds.GetBytes(strIdentify));
                    CMD.AddRange(Cmd_ETField);
                    break;
                default:
                    break;
            }
            CMD.AddRange(Cmd_STField);
            // Unlike the bitmap builders, this length is decimal with no padding: a 1500-byte font
            // gives "<1500>", not "<000005DC>".
            CMD.AddRange(cds.GetBytes(bBufferFontFile.Length.ToString()));
            CMD.AddRange(Cmd_ETField);
            // The font bytes sit between the data markers, and the markers themselves fall inside
            // the checksum range computed next.
            CMD.AddRange(Cmd_DataBytesBegin);
            CMD.AddRange(bBufferFontFile);
            CMD.AddRange(Cmd_DataBytesEnd);
            // The checksum runs from the opcode through the end marker, so the type prefix, length
            // field and whole font file all affect it.
            ulong uChecksum = ManageBuffers.CalcChecksum(CMD.ToArray(),
                                                         0,
                                                         (ulong)CMD.Count - 1);
            CMD.AddRange(Cmd_STField);
            var strCellVal = string.Format("{0:X02}", uChecksum & 0xFF);
            CMD.AddRange(cds.GetBytes(strCellVal));
            CMD.AddRange(Cmd_ETField);

            return CMD.ToArray();
        }
        /// <summary>
        /// Uses the same single-field layout as GetCommand_GetAdvancedFontsList, differing only in
        /// opcode. An unhandled type again leaves an empty field.
        /// </summary>
        public static byte[] GetCommand_DeleteAllAdvancedFonts(AFontsDataInfo.AFontsType aft)
        {
            List<byte> CMD = new List<byte>();
            var cds = new UTF8Encoding();

            CMD.AddRange(Cmd_DeleteAllAFont);
            CMD.AddRange(Cmd_STField);
            switch (aft)
            {
                case AFontsDataInfo.AFontsType.TTF_FILENAME:
                    CMD.AddRange(cds.GetBytes("TTF_FILENAME"));
                    break;
                case AFontsDataInfo.AFontsType.TTF_ID:
                    CMD.AddRange(cds.GetBytes("TTF_ID"));
                    break;
                case AFontsDataInfo.AFontsType.SOFTFONTS_ID:
                    CMD.AddRange(cds.GetBytes("SOFTFONTS_ID"));
                    break;
                default:
                    break;
            }
            CMD.AddRange(Cmd_ETField);

            return CMD.ToArray();
        }

        public static byte[] Cmd_CommandUpgradeInfo =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x70'
                                              };
        public static byte[] Cmd_CommandUpgradeConf =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x71'
                                              };
        /// <summary>
        /// A fieldless query. The matching confirmation frame is built by the method below under
        /// the neighbouring opcode 0x71.
        /// </summary>
        public static byte[] GetCommand_GetUpgradeInfo()
        {
            return Cmd_CommandUpgradeInfo;
        }
        /// <summary>
        /// Always writes three fields in fixed order: module ID, code, release. A null or empty
        /// strCode or strRel leaves an empty "&lt;&gt;" in place instead of dropping the field, so
        /// positions never shift. For example, ("A1", null, "2") gives 1F FF 71 followed by
        /// "&lt;A1&gt;&lt;&gt;&lt;2&gt;".
        /// </summary>
        public static byte[] GetCommand_GetUpgradeConfirmation(string strModuleID, string strCode, string strRel)
        {
            List<byte> CMD = new List<byte>();
            var cds = new UTF8Encoding();

            CMD.AddRange(Cmd_CommandUpgradeConf);
            CMD.AddRange(Cmd_STField);
            // string.Format turns a null argument into an empty string, so a null module ID also
            // yields an empty field rather than an exception.
            var strCellVal = string.Format("{0}", strModuleID);
            CMD.AddRange(cds.GetBytes(strCellVal));
            CMD.AddRange(Cmd_ETField);
            CMD.AddRange(Cmd_STField);
            if (!string.IsNullOrEmpty(strCode))
            {
                CMD.AddRange(cds.GetBytes(strCode));
            }
            CMD.AddRange(Cmd_ETField);
            CMD.AddRange(Cmd_STField);
            if (!string.IsNullOrEmpty(strRel))
            {
                CMD.AddRange(cds.GetBytes(strRel));
            }
            CMD.AddRange(Cmd_ETField);

            return CMD.ToArray();
        }

        public static byte[] Cmd_GetGenStatusInfo =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x80'
                                              };
        public static byte[] Cmd_GetExtStatusInfo =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x81'
                                              };
        /// <summary>
        /// The general and extended status info queries (0x80, 0x81) always use the 1F FF form,
        /// unlike the printer status builders below.
        /// </summary>
        public static byte[] GetCommand_GetGenStatusInfo()
        {
            return Cmd_GetGenStatusInfo;
        }
        public static byte[] GetCommand_GetExtStatusInfo()
        {
            return Cmd_GetExtStatusInfo;
        }

        public static byte[] Cmd_GetPrinterStatusGen =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x8A'
                                              };
        public static byte[] Cmd_GetPrinterStatusExt =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x8B'
                                              };
        /// <summary>
        /// Returns a second-interface form only when the port reports SupportSecondInterface and
        /// the caller sets bForceStatusInterface. USB printer, HID and scanner ports then get the
        /// three-byte D0 8A 00 frame, and Ethernet gets the two-byte D0 8A. In every other case the
        /// result is 1F FF 8A. cport must not be null.
        /// </summary>
        public static byte[] GetCommand_GetPrinterStatusGen(ComPort cport, bool bForceStatusInterface)
        {
            if (cport.SupportSecondInterface)
            {
                if (bForceStatusInterface == true)
                {
                    // The switch has no default, so an unlisted CommPortType leaves it and reaches
                    // the fallback return below.
                    switch (cport.CommPortType)
                    {
                        case ComPort.COMMPORTTYPE.USBPRN:
                        case ComPort.COMMPORTTYPE.USBHID:
                        case ComPort.COMMPORTTYPE.USBSCANNER:
                            return Cmd_USB0GetPrinterStatusGen;
                        case ComPort.COMMPORTTYPE.ETHERNET:
                            return Cmd_NETUDPGetPrinterStatusGen;
                    }
                }
            }
            return Cmd_GetPrinterStatusGen;
        }
        /// <summary>
        /// Mirrors the general status builder with opcode 0x8B. The port-type mapping must be kept
        /// in step with it.
        /// </summary>
        public static byte[] GetCommand_GetPrinterStatusExt(ComPort cport, bool bForceStatusInterface)
        {
            if (cport.SupportSecondInterface)
            {
                if (bForceStatusInterface == true)
                {
                    switch (cport.CommPortType)
                    {
                        case ComPort.COMMPORTTYPE.USBPRN:
                        case ComPort.COMMPORTTYPE.USBHID:
                        case ComPort.COMMPORTTYPE.USBSCANNER:
                            return Cmd_USB0GetPrinterStatusExt;
                        case ComPort.COMMPORTTYPE.ETHERNET:
                            return Cmd_NETUDPGetPrinterStatusExt;
                    }
                }
            }

            return Cmd_GetPrinterStatusExt;
        }
        /// <summary>
        /// Second-interface status frames start with 0xD0 instead of 0x1F 0xFF and reuse the 0x8A
        /// and 0x8B opcode bytes. The USB forms carry a trailing 0x00 that the network forms lack.
        /// </summary>
        public static byte[] Cmd_USB0GetPrinterStatusGen =
                                              {
                                                (byte)'\xD0', (byte)'\x8A', (byte)'\x00'
                                              };
        public static byte[] Cmd_USB0GetPrinterStatusExt =
                                              {
                                                (byte)'\xD0', (byte)'\x8B', (byte)'\x00'
                                              };
        public static byte[] Cmd_NETUDPGetPrinterStatusGen =
                                              {
                                                (byte)'\xD0', (byte)'\x8A'
                                              };
        public static byte[] Cmd_NETUDPGetPrinterStatusExt =
                                              {
            (byte)'\xD0', (byte)'\x8B'
                                              };

        /// <summary>
        /// Opcodes 0x90 to 0x96 form the blackmark group. Of their builders, only the set-value
        /// frame carries a checksum.
        /// </summary>
        public static byte[] Cmd_GetBlackmarkIntInfo =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x90'
                                              };
        public static byte[] Cmd_GetBlackmarkValField =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x91'
                                              };
        public static byte[] Cmd_SetBlackmarkValField =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x92'
                                              };
        public static byte[] Cmd_SaveBlackmarkValFields =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x93'
                                              };
        public static byte[] Cmd_StartBlackmarkScanPicture =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x94'
                                              };
        public static byte[] Cmd_GetBlackmarkIntPicture =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x95'
                                              };
        public static byte[] Cmd_GetBlackmarkFeederStatus =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x96'
                                              };
        /// <summary>
        /// Writes two decimal fields, iTemplate then iScanLen: template 2 and length 150 give 1F FF
        /// 94 followed by "&lt;2&gt;&lt;150&gt;". int.ToString uses the current culture's negative
        /// sign, so negative values keep a leading sign.
        /// </summary>
        public static byte[] GetCommand_StartBlackmarkScanPicture(int iTemplate, int iScanLen)
        {
            List<byte> CMD = new List<byte>();
            var cds = new UTF8Encoding();

            CMD.AddRange(Cmd_StartBlackmarkScanPicture);
            CMD.AddRange(Cmd_STField);
            CMD.AddRange(cds.GetBytes(iTemplate.ToString()));
            CMD.AddRange(Cmd_ETField);
            CMD.AddRange(Cmd_STField);
            CMD.AddRange(cds.GetBytes(iScanLen.ToString()));
            CMD.AddRange(Cmd_ETField);

            return CMD.ToArray();
        }
        public static byte[] GetCommand_GetBlackmarkIntPicture()
        {
            return Cmd_GetBlackmarkIntPicture;
        }
        public static byte[] GetCommand_GetBlackmarkIntInfo()
        {
            return Cmd_GetBlackmarkIntInfo;
        }

        public static byte[] GetCommand_GetBlackmarkFeederStatus()
        {
            return Cmd_GetBlackmarkFeederStatus;
        }
        /// <summary>
        /// These fields are decimal, unlike the hex fields of the ID and option builders: it=3 and
        /// imask=255 give "&lt;3&gt;&lt;255&gt;". This read carries no checksum.
        /// </summary>
        public static byte[] GetCommand_GetBlackmarkFieldValue(int it, int imask)
        {
            List<byte> CMD = new List<byte>();
            var cds = new UTF8Encoding();

            CMD.AddRange(Cmd_GetBlackmarkValField);
            CMD.AddRange(Cmd_STField);
            var strCellVal = it.ToString();
            CMD.AddRange(cds.GetBytes(strCellVal));
            CMD.AddRange(Cmd_ETField);
            CMD.AddRange(Cmd_STField);
            strCellVal = imask.ToString();
            CMD.AddRange(cds.GetBytes(strCellVal));
            CMD.AddRange(Cmd_ETField);

            return CMD.ToArray();
        }

        /// <summary>
        /// Writes three decimal fields (it, imask, ival) and then a checksum field over the opcode
        /// and the fields. For it=3, imask=255 and ival=10 the body is
        /// "&lt;3&gt;&lt;255&gt;&lt;10&gt;", followed by the low checksum byte as two hex digits in
        /// its own field.
        /// </summary>
        public static byte[] GetCommand_SetBlackmarkData(int it, int imask, int ival)
        {
            List<byte> CMD = new List<byte>();
            var cds = new UTF8Encoding();

            CMD.AddRange(Cmd_SetBlackmarkValField);
            CMD.AddRange(Cmd_STField);
            var strCellVal = it.ToString();
            CMD.AddRange(cds.GetBytes(strCellVal));
            CMD.AddRange(Cmd_ETField);
            CMD.AddRange(Cmd_STField);
            strCellVal = imask.ToString();
            CMD.AddRange(cds.GetBytes(strCellVal));
            CMD.AddRange(Cmd_ETField);
            CMD.AddRange(Cmd_STField);
            strCellVal = ival.ToString();
            CMD.AddRange(cds.GetBytes(strCellVal));
            CMD.AddRange(Cmd_ETField);
            // The checksum must follow the last value field; adding a field after it would leave
            // that field uncovered.
            ulong uChecksum = ManageBuffers.CalcChecksum(CMD.ToArray(),
                                                         0,
                                                         (ulong)CMD.Count - 1);
            CMD.AddRange(Cmd_STField);
            strCellVal = string.Format("{0:X02}", uChecksum & 0xFF);
            CMD.AddRange(cds.GetBytes(strCellVal));
            CMD.AddRange(Cmd_ETField);

            return CMD.ToArray();
        }

        public static byte[] GetCommand_SaveBlackmarkValFields()
        {
            return Cmd_SaveBlackmarkValFields;
        }

        /// <summary>
        /// Raw boot-mode bytes with no 1F FF prefix, no '&lt;' '&gt;' fields and no checksum added
        /// by this class. They are sent exactly as stored.
        /// </summary>
        public static byte[] Cmd_AutomaticAdjustmentBitRate =
                                              {
                                                (byte)'\x55'
                                              };
        public static byte[] Cmd_ProgrammingSizeInquiry =
                                              {
                                                (byte)'\x27'
                                              };
        public static byte[] Cmd_DeviceSelection =
                                              {
                                                (byte)'\x10', (byte)'\x04', 
                                                (byte)'\x37', (byte)'\x36', (byte)'\x30', (byte)'\x38',
                                                (byte)'\x17'
                                              };
        public static byte[] Cmd_ClockModeSelection =
                                              {
                                                (byte)'\x11', (byte)'\x01',
                                                (byte)'\x00', (byte)'\xee'
                                              };
        public static byte[] Cmd_BitRateSelecion =
                                              {
                                                (byte)'\x3F', (byte)'\x07', (byte)'\x00', (byte)'\x00',
                                                (byte)'\x04', (byte)'\xB0', (byte)'\x02', (byte)'\x08', (byte)'\x04', (byte)'\xF8'
                                              };
        /// <summary>
        /// Cmd_Confirmation holds the same byte value as Cmd_ACK (0x06) but is a separate array
        /// instance.
        /// </summary>
        public static byte[] Cmd_Confirmation =
                                              {
                                                (byte)'\x06'
                                              };
        public static byte[] Cmd_ProgrammingErasureStateTransition =
                                              {
                                                (byte)'\x40'
                                              };
        public static byte[] Cmd_BootProgramStatusInquiry =
                                              {
                                                (byte)'\x4F'
                                              };
        public static byte[] Cmd_UserAreaBlankCheck =
                                              {
                                                (byte)'\x4D'
                                              };
        public static byte[] Cmd_DataAreaBlankCheck =
                                              {
                                                (byte)'\x62'
                                              };
        public static byte[] Cmd_GetRelease =
                                              {
                                                (byte)'\x32'
                                              };
        public static byte[] Cmd_SaveSecurity =
                                              {
                                                (byte)'\x33'
                                              };
        public static byte[] Cmd_SaveSecurityNew =
                                              {
                                                (byte)'\x34'
                                              };
        public static byte[] Cmd_TerminateProgramming =
                                              {
                                                (byte)'\x50', (byte)'\xff', (byte)'\xff', (byte)'\xff', (byte)'\xff', (byte)'\xb4'
                                              };
        public static byte[] Cmd_AreaProgrammingSelection =
                                              {
                                                (byte)'\x43'
                                              };
        public static byte[] Cmd_LockBitEnable =
                                              {
                                                (byte)'\x7a'
                                              };
        public static byte[] Cmd_Reset =
                                              {
                                                (byte)'\x31'
                                              };
        public static byte[] Cmd_UserAreaInformationInquiry =
                                              {
                                                (byte)'\x25'
                                              };

        //
        // Optional Interface
        //
        public static byte[] Cmd_CommandOptionalFeaturesSupported =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x9A'
                                              };
        /// <summary>
        /// Of the optional-feature opcodes 0x9A to 0x9F, the supported and status queries carry no
        /// data. The communication-key, set and MV-set frames carry a payload between the data
        /// markers, and the set payloads are encrypted.
        /// </summary>
        public static byte[] Cmd_CommandOptionalFeaturesStatus =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x9B'
                                              };
        public static byte[] Cmd_CommandOptionalFeaturesCommunicationkey =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x9C'
                                              };
        public static byte[] Cmd_CommandOptionalFeaturesSet =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x9D'
                                              };
        public static byte[] Cmd_CommandSetOptionalFeaturesValMV =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x9E'
                                              };
        public static byte[] Cmd_CommandGetOptionalFeaturesValMV =
                                              {
                                                (byte)'\x1F', (byte)'\xFF', (byte)'\x9F'
                                              };

        // <<genesys protocol>>
        public static byte[] Cmd_GenesysCreateJob =
                                              {
                                                (byte)'J', (byte)'O', (byte)'B', 0, (byte)'C', 0, 0, 0
                                              };
        /// <summary>
        /// Genesys frames begin with a three-letter ASCII tag and a zero byte, and use none of the
        /// 1F FF prefix, field delimiters or checksums. The job start and end frames differ in the
        /// letter after the tag and in length: eight bytes against seven.
        /// </summary>
        public static byte[] Cmd_GenesysJobEnd =
                                              {
                                                (byte)'J', (byte)'O', (byte)'B', 0, (byte)'E', 0, 0
                                              };
        public static byte[] Cmd_GenesysSetKeyBuffer =
                                              {
                                                (byte)'P', (byte)'A', (byte)'R', 0, 16, 0,
                                                (byte)'\xFC'
                                              };
        public static byte[] Cmd_GenesysGetKeyBuffer =
                                              {
                                                (byte)'C', (byte)'A', (byte)'P', 0, 17, 0x00,
                                                (byte)'\x0B'
                                              };
        public static byte[] Cmd_GenesysGetValMV =
                                              {
                                                (byte)'C', (byte)'A', (byte)'P', 0, 8, 0x00,
                                                (byte)'\x0A'
                                              };
        /// <summary>
        /// Casting a character literal to byte keeps only the low eight bits of its UTF-16 code
        /// unit.
        /// </summary>
        public static byte[] Cmd_GenesysSetValMV =
                                              {
                                                (byte)'P', (byte)'A', (byte)'R', 0, 8,(byte)'\x00',
                                                (byte)'ý'
                                              };
        public static byte[] Cmd_GenesysGetFWVersion =
                                              {
                                                (byte)'C', (byte)'A', (byte)'P', 0, (byte)'\x1C', 0,
                                                (byte)'\x02'
                                              };
        public static byte[] Cmd_GenesysGetSerialNumber =
                                              {
                                                (byte)'C', (byte)'A', (byte)'P', 0, 0, (byte)'\x10', (byte)'\x05'
                                              };

        #endregion //define commands frame

        /// <summary>
        /// Builds opcode 0x05, the Id as a hex field of at least four digits, the value text as
        /// given, and then the checksum field. Id 0x10 with value "5" gives "&lt;0010&gt;&lt;5&gt;"
        /// before the checksum. Other versions return an empty array, and strUIVal must not be
        /// null.
        /// </summary>
        public static byte[] GetCommand_SetIDValue(ProtocollVersion protVer,
                                                   ulong Id,
                                                   string strUIVal)
        {
            List<byte> CMD = new List<byte>();
            var cds = new UTF8Encoding();

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Create SetIDValue Cmd");
            // Unlike the other builders' logs, this entry records the value being written as well
            // as the ID.
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format("Create SetIDValue Cmd for strUIVal={0}; id={1:X08}", strUIVal, Id));

            switch (protVer.Version)
            {
                case 100:
                    // protocol version 1.00
                    CMD.AddRange(Cmd_CommandSetIDValue);
                    CMD.AddRange(Cmd_STField);
                    var strCellVal = Id.ToString("X04");
                    CMD.AddRange(cds.GetBytes(strCellVal));
                    CMD.AddRange(Cmd_ETField);
                    CMD.AddRange(Cmd_STField);
                    CMD.AddRange(cds.GetBytes(strUIVal));
                    CMD.AddRange(Cmd_ETField);
                    // The checksum covers opcode, ID field and value field, because all three are
                    // already in CMD when it is computed.
                    ulong uChecksum = ManageBuffers.CalcChecksum(CMD.ToArray(),
                                                                 0,
                                                                 (ulong)CMD.Count - 1);
                    CMD.AddRange(Cmd_STField);
                    strCellVal = string.Format("{0:X02}", uChecksum & 0xFF);
                    CMD.AddRange(cds.GetBytes(strCellVal));
                    CMD.AddRange(Cmd_ETField);

                    break;

                 case 101:
                 case 102:
                default:
                    break;
            }
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Successfully created SetIDValue Cmd");

            return CMD.ToArray();
        }

        public static byte[] GetCommand_GetOptionalFeaturesSupported()
        {
            // The supported and status queries for optional features carry no fields and are
            // returned as the shared arrays.
            return Cmd_CommandOptionalFeaturesSupported;
        }

        public static byte[] GetCommand_GetOptionalFeaturesStatus()
        {
            return Cmd_CommandOptionalFeaturesStatus;
        }
        /// <summary>
        /// Places the caller's buffer between the data markers after opcode 0x9C, with no checksum
        /// and no encryption applied here. bufferToEncypt must not be null, because List.AddRange
        /// throws ArgumentNullException on null.
        /// </summary>
        public static byte[] GetCommand_GetOptionalFeaturesCommunicationkey(byte[] bufferToEncypt)
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Create GetOptFeatCommkey Cmd");

            List<byte> cmd = new List<byte>();

            cmd.AddRange(Cmd_CommandOptionalFeaturesCommunicationkey);
            cmd.AddRange(Cmd_DataBytesBegin);
            cmd.AddRange(bufferToEncypt);
            cmd.AddRange(Cmd_DataBytesEnd);

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Successfully created GetOptFeatCommkey Cmd");

            return cmd.ToArray();
        }
        /// <summary>
        /// Builds a plain body of three hex fields (byteID with at least four digits, bMask and
        /// iValue with at least two) plus a checksum field over those fields only. It then encrypts
        /// the whole body with CommFeaturesData.EncryptBuffer, keyed by index_byte. Opcode 0x9D and
        /// the outer data markers stay unencrypted. For example, byteID 0x12, mask 0x04 and value 1
        /// give "&lt;0012&gt;&lt;04&gt;&lt;01&gt;" before the checksum.
        /// </summary>
        public static byte[] GetCommand_SetOptionalFeatures(int index_byte,
                                                            int byteID,
                                                            ulong bMask,
                                                            int iValue)
        {
            var cds = new UTF8Encoding();
            var cmd = new List<byte>();
            var cmdCRC = new List<byte>();
            string strCellVal;
            byte[] data = null;
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Create OptFeatSet Cmd");

            // cmdCRC is kept apart from cmd so that the checksum and the encryption cover only the
            // fields, never the opcode or the outer markers.
            cmdCRC.AddRange(Cmd_STField);
            strCellVal = byteID.ToString("X04");
            cmdCRC.AddRange(cds.GetBytes(strCellVal));
            cmdCRC.AddRange(Cmd_ETField);
            cmdCRC.AddRange(Cmd_STField);
            strCellVal = bMask.ToString("X02");
            cmdCRC.AddRange(cds.GetBytes(strCellVal));
            cmdCRC.AddRange(Cmd_ETField);
            cmdCRC.AddRange(Cmd_STField);
            // iValue is an int, so a negative value formats as eight hex digits: -1 becomes
            // "FFFFFFFF".
            strCellVal = iValue.ToString("X02");
            cmdCRC.AddRange(cds.GetBytes(strCellVal));
            cmdCRC.AddRange(Cmd_ETField);

            // Unlike the unencrypted write builders, this checksum starts at the first field
            // rather than at the opcode.
            ulong u64CRC = ManageBuffers.CalcChecksum(cmdCRC.ToArray(),
                                                      0,
                                                      (ulong)cmdCRC.Count - 1);
            cmdCRC.AddRange(Cmd_STField);
            strCellVal = string.Format("{0:X02}", u64CRC & 0xFF);
            cmdCRC.AddRange(cds.GetBytes(strCellVal));
            cmdCRC.AddRange(Cmd_ETField);

            // The checksum field is appended before encrypting, so it travels inside the encrypted
            // block. Reordering these steps would change what EncryptBuffer receives.
            data = CommFeaturesData.EncryptBuffer(index_byte, cmdCRC.ToArray());
            cmd.AddRange(Cmd_CommandOptionalFeaturesSet);
            cmd.AddRange(Cmd_DataBytesBegin);
            cmd.AddRange(data);
            cmd.AddRange(Cmd_DataBytesEnd);

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Successfully created OptFeatSet Cmd");

            return cmd.ToArray();
        }
        /// <summary>
        /// A plain read under opcode 0x9F: the byteID field (hex, at least four digits) and the
        /// bMask field (hex, at least two), with no checksum and no encryption.
        /// </summary>
        public static byte[] GetCommand_GetOptionalFeatureValueMV(int index_byte,
                                                                  int byteID,
                                                                  ulong bMask)
        {
            List<byte> CMD = new List<byte>();
            var cds = new UTF8Encoding();
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Create GetOptFeatMV Cmd");

            CMD.AddRange(Cmd_CommandGetOptionalFeaturesValMV);
            CMD.AddRange(Cmd_STField);
            var strCellVal = byteID.ToString("X04");
            CMD.AddRange(cds.GetBytes(strCellVal));
            CMD.AddRange(Cmd_ETField);
            CMD.AddRange(Cmd_STField);
            strCellVal = bMask.ToString("X02");
            CMD.AddRange(cds.GetBytes(strCellVal));
            CMD.AddRange(Cmd_ETField);

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Successfully created GetOptFeatMV Cmd");

            return CMD.ToArray();
        }
        /// <summary>
        /// Follows the same encrypted pattern as GetCommand_SetOptionalFeatures under opcode 0x9E.
        /// Here the third field is bBuffer's byte count in hex, and the buffer follows inside the
        /// plain body, so it is checksummed and encrypted along with the fields. A 20-byte buffer
        /// gives "&lt;14&gt;"; 300 bytes give "&lt;12C&gt;", since X02 only sets a minimum width.
        /// </summary>
        public static byte[] GetCommand_SetOptionalFeatureValueMV(int index_byte,
                                                                  int byteID,
                                                                  ulong bMask,
                                                                  byte[] bBuffer)
        {
            var cds = new UTF8Encoding();
            var cmd = new List<byte>();
            var cmdCRC = new List<byte>();
            string strCellVal;
            byte[] data = null;
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Create SetOptFeatMV Cmd");

            cmdCRC.AddRange(Cmd_STField);
            strCellVal = byteID.ToString("X04");
            cmdCRC.AddRange(cds.GetBytes(strCellVal));
            cmdCRC.AddRange(Cmd_ETField);
            cmdCRC.AddRange(Cmd_STField);
            strCellVal = bMask.ToString("X02");
            cmdCRC.AddRange(cds.GetBytes(strCellVal));
            cmdCRC.AddRange(Cmd_ETField);
            cmdCRC.AddRange(Cmd_STField);
            strCellVal = bBuffer.Length.ToString("X02");
            cmdCRC.AddRange(cds.GetBytes(strCellVal));
            cmdCRC.AddRange(Cmd_ETField);
            // These inner markers end up inside the encrypted block. The outer pair added after
            // EncryptBuffer wraps the ciphertext, so the frame carries markers at two levels.
            cmdCRC.AddRange(Cmd_DataBytesBegin);
            cmdCRC.AddRange(bBuffer);
            cmdCRC.AddRange(Cmd_DataBytesEnd);
            // The checksum spans the fields, the inner markers and the buffer bytes, all before
            // encryption.
            ulong u64CRC = ManageBuffers.CalcChecksum(cmdCRC.ToArray(),
                                                       0,
                                                       (ulong)cmdCRC.Count - 1);
            cmdCRC.AddRange(Cmd_STField);
            strCellVal = string.Format("{0:X02}", u64CRC & 0xFF);
            cmdCRC.AddRange(cds.GetBytes(strCellVal));
            cmdCRC.AddRange(Cmd_ETField);

            data = CommFeaturesData.EncryptBuffer(index_byte, cmdCRC.ToArray());
            cmd.AddRange(Cmd_CommandSetOptionalFeaturesValMV);
            cmd.AddRange(Cmd_DataBytesBegin);
            cmd.AddRange(data);
            cmd.AddRange(Cmd_DataBytesEnd);

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Successfully created SetOptFeatMV Cmd");

            return cmd.ToArray();
        }
        /// <summary>
        /// Reuses opcode 0x9E from the MV setter with a fixed "00" length field and no data block,
        /// so the encrypted body is just three fields and a checksum.
        /// </summary>
        public static byte[] GetCommand_ResetOptionalFeatureValueMV(int index_byte,
                                                                    int byteID,
                                                                    ulong bMask)
        {
            var cds = new UTF8Encoding();
            var cmd = new List<byte>();
            var cmdCRC = new List<byte>();
            string strCellVal;
            byte[] data = null;
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Create ResetOptFeatMV Cmd");

            cmdCRC.AddRange(Cmd_STField);
            strCellVal = byteID.ToString("X04");
            cmdCRC.AddRange(cds.GetBytes(strCellVal));
            cmdCRC.AddRange(Cmd_ETField);
            cmdCRC.AddRange(Cmd_STField);
            strCellVal = bMask.ToString("X02");
            cmdCRC.AddRange(cds.GetBytes(strCellVal));
            cmdCRC.AddRange(Cmd_ETField);
            cmdCRC.AddRange(Cmd_STField);
            // The literal "00" takes the place of the length field the setter writes, so the field
            // count matches the setter's.
            strCellVal = "00";
            cmdCRC.AddRange(cds.GetBytes(strCellVal));
            cmdCRC.AddRange(Cmd_ETField);
            ulong u64CRC = ManageBuffers.CalcChecksum(cmdCRC.ToArray(),
                                                       0,
                                                       (ulong)cmdCRC.Count - 1);
            cmdCRC.AddRange(Cmd_STField);
            strCellVal = string.Format("{0:X02}", u64CRC & 0xFF);
            cmdCRC.AddRange(cds.GetBytes(strCellVal));
            cmdCRC.AddRange(Cmd_ETField);

            // Encryption and the outer wrapping follow exactly the same order as in the two
            // setters above.
            data = CommFeaturesData.EncryptBuffer(index_byte, cmdCRC.ToArray());
            cmd.AddRange(Cmd_CommandSetOptionalFeaturesValMV);
            cmd.AddRange(Cmd_DataBytesBegin);
            cmd.AddRange(data);
            cmd.AddRange(Cmd_DataBytesEnd);

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Successfully created ResetOptFeatMV Cmd");

            return cmd.ToArray();
        }

        /// <summary>
        /// For protocol 100, builds opcode 0x51, toolNum as eight hex digits and toolID as at least
        /// two: toolNum 5 with toolID 8 gives "&lt;00000005&gt;&lt;08&gt;". Tools 8 and 32 append
        /// one more part, and any other toolID sends only these two fields. Other versions return
        /// an empty array, and no checksum is added.
        /// </summary>
        public static byte[] GetCommand_ExecTool(ProtocollVersion protVer, 
                                                 uint toolNum,
                                                 uint toolID,
                                                 object[] objArray)
        {
            List<byte> CMD0 = new List<byte>();
            var cds = new UTF8Encoding();
            string strCellVal;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Create ExecTool Cmd");
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Create ExecTool Cmd for toolNum=" + toolNum);
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Create ExecTool Cmd for toolID=" + toolID);

            switch (protVer.Version)
            {
                case 100:
                    // protocol version 1.00
                    CMD0.AddRange(Cmd_CommandToolsExec);
                    CMD0.AddRange(Cmd_STField);
                    strCellVal = toolNum.ToString("X08");
                    CMD0.AddRange(cds.GetBytes(strCellVal));
                    CMD0.AddRange(Cmd_ETField);
                    CMD0.AddRange(Cmd_STField);
                    strCellVal = toolID.ToString("X02");
                    CMD0.AddRange(cds.GetBytes(strCellVal));
                    CMD0.AddRange(Cmd_ETField);

                    // Tool 8 appends the current local time as twelve digits, year through minute.
                    if (toolID == 8)
                    {
                        CMD0.AddRange(Cmd_STField);
                        strCellVal = string.Format("{0:yyyyMMddHHmm}", DateTime.Now);

                        CMD0.AddRange(cds.GetBytes(strCellVal));
                        CMD0.AddRange(Cmd_ETField);
                    }
                    else if (toolID == 32)
                    {
                        // Tool 32 takes its payload from objArray[0], which must be a byte[]. A
                        // null or empty objArray throws, and any other element type throws
                        // InvalidCastException. The length goes in a hex field of at least two
                        // digits, and the raw bytes follow with no end marker: 10 bytes give
                        // "<0A>" followed by the data.
                        byte[] data = (byte[])objArray[0];
                        CMD0.AddRange(Cmd_STField);
                        strCellVal = string.Format("{0:X02}", data.Length);
                        CMD0.AddRange(cds.GetBytes(strCellVal));
                        CMD0.AddRange(Cmd_ETField);
                        CMD0.AddRange(data);
                    }

                    break;
                case 101:
                case 102:
                default:
                    break;
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Successfully created ExecTool Cmd");

            // objArray is read only for tool 32, so other tools may pass null without effect.
            return CMD0.ToArray();
        }
    }
}
