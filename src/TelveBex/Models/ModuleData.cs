/*
 * Reads a module image from a file or a byte array, validates it and fills this object's header
 * properties plus a possibly decrypted copy of the data. Each load copies the raw bytes into
 * DataBufferFromFile and DataBufferDecrypted, takes a fixed-size HeaderBuffer from the front, and
 * then runs four steps in a fixed order: the marker byte check, CheckSumOk,
 * ExtractModuleHeaderParams and DecodingBufferExtractInfo. The order matters because header
 * parsing sets ModuleEnMode, ModuleScrambleByte and ModuleModID, which decoding and the font scan
 * then read. GetFileInfo formats the parsed fields and SubModInfo as display lines, so it is only
 * meaningful after a successful load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using TelveBex.Models.ModuleItems;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using TelveBex.Views;
using TelveBex.Windows;
using PrinterUpgrade;
using XamlGeneratedNamespace;

namespace TelveBex.Models
{
    /// <summary>
    /// One instance holds one loaded module. Loading overwrites all buffers and parsed fields, so
    /// an instance can be reused for another module but its fields then describe only the last
    /// load, including one that failed partway.
    /// </summary>
    public class ModuleData
    {
        /// <summary>
        /// These offsets are filled by the static constructor rather than initialised inline. The
        /// image is a command header of MODULE_CMDHEADERSIZE bytes, a header of 4096 bytes, the
        /// payload, and a footer of MODULE_CMDFOOTERSIZE bytes whose last four bytes hold the two
        /// checksums.
        /// </summary>
        public static int MODULE_CMDHEADERSIZE;
        public static int MODULE_CMDFOOTERSIZE;
        public static int MODULE_HEADERSIZE;
        public static int MODULE_HEADER_POS_ENDIANISM;
        public static int MODULE_HEADER_POS_SCRAMBLE;
        public static int MODULE_STARTDATA;

        /// <summary>
        /// These are the tag strings searched for in HeaderBuffer. Each field's value is the text
        /// between its tag and the next byte of value 10.
        /// </summary>
        public static string MODULE_HPARAM_REL;
        public static string MODULE_HPARAM_MOD_ID;
        public static string MODULE_HPARAM_DATE;
        public static string MODULE_HPARAM_CODE;
        public static string MODULE_HPARAM_FACTORY;
        public static string MODULE_HPARAM_NOTE;
        public static string MODULE_HPARAM_FILE_SIZE;
        public static string MODULE_HPARAM_ENMODE;

        /// <summary>
        /// Tag searched for in the decrypted payload to locate embedded font entries when the
        /// module is a font module.
        /// </summary>
        public static string MODULE_SUBMOD_FNT;

        public enum Mandatory
        {
            YES = 1,
            NO = 0
        }
        /// <summary>
        /// The numeric values match the integer stored in the header's encryption-mode field, which
        /// is cast straight to this enum. NONE leaves the payload untouched during decoding.
        /// </summary>
        public enum EncryptionMode
        {
            NONE = -1,
            PSW = 0,
            MODE1 = 1,
        }

        private bool _DataCompressed;
        /// <summary>
        /// The raw bytes as loaded. They are never modified after loading and are what the
        /// checksums and the size check are computed over.
        /// </summary>
        private byte[] _DataBufferFromFile;
        /// <summary>
        /// Starts as a byte-for-byte copy of the raw buffer and is replaced with the decoded
        /// payload when the header names an encryption mode.
        /// </summary>
        private byte[] _DataBufferDecrypted;
        /// <summary>
        /// Exactly MODULE_HEADERSIZE bytes copied from the start of the image, or from the detected
        /// offset when loading from a file. All text fields are parsed from here.
        /// </summary>
        private byte[] _HeaderBuffer;

        private string _ModuleRelease;
        private ModulesAvailable.ModuleType _ModuleModID;
        private string _ModuleModIDStr;
        private string _ModuleDate;
        private string _ModuleCode;
        private string _ModuleFactory;
        private string _ModuleNote;
        private int _ModuleFileSize;
        private EncryptionMode _ModuleEnMode;
        /// <summary>
        /// The header's last byte, passed to the decoding routines as their key parameter. It also
        /// decides the encryption mode when the header has no usable mode field.
        /// </summary>
        private int _ModuleScrambleByte;

        /// <summary>
        /// Display lines describing embedded sub-modules. They are rebuilt on every decode and stay
        /// empty for non-font modules.
        /// </summary>
        private List<string> _SubModInfo;

        public bool DataCompressed { get { return this._DataCompressed; } set { this._DataCompressed = value; } }
        public byte[] DataBufferFromFile { get { return this._DataBufferFromFile; } set { this._DataBufferFromFile = value; } }
        public byte[] DataBufferDecrypted { get { return this._DataBufferDecrypted; } set { this._DataBufferDecrypted = value; } }
        public byte[] HeaderBuffer { get { return this._HeaderBuffer; } set { this._HeaderBuffer = value; } }

        public string ModuleRelease { get { return this._ModuleRelease; } set { this._ModuleRelease = value; } }
        public ModulesAvailable.ModuleType ModuleModID { get { return this._ModuleModID; } set { this._ModuleModID = value; } }
        public string ModuleModIDStr { get { return this._ModuleModIDStr; } set { this._ModuleModIDStr = value; } }
        public string ModuleDate { get { return this._ModuleDate; } set { this._ModuleDate = value; } }
        public string ModuleCode { get { return this._ModuleCode; } set { this._ModuleCode = value; } }
        public string ModuleFactory { get { return this._ModuleFactory; } set { this._ModuleFactory = value; } }
        public string ModuleNote { get { return this._ModuleNote; } set { this._ModuleNote = value; } }
        public int ModuleFileSize { get { return this._ModuleFileSize; } set { this._ModuleFileSize = value; } }
        public EncryptionMode ModuleEnMode { get { return this._ModuleEnMode; } set { this._ModuleEnMode = value; } }
        public int ModuleScrambleByte { get { return this._ModuleScrambleByte; } set { this._ModuleScrambleByte = value; } }

        public List<string> SubModInfo { get { return this._SubModInfo; } set { this._SubModInfo = value; } }

        [System.Security.SecuritySafeCritical]
        static ModuleData() {
            // Runs before any of the decode calls below, which depend on it.
            SetDateTimeTag.InitializeResolverHook();

            ModuleData.MODULE_CMDHEADERSIZE = 6;
            ModuleData.MODULE_CMDFOOTERSIZE = 6;
            // 6 + 4096 gives 4102 bytes, the command header followed by the module header.
            ModuleData.MODULE_HEADERSIZE = ModuleData.MODULE_CMDHEADERSIZE + 4096;

            // Offset 10, the byte that must hold one of two accepted marker values for the image
            // to be taken as a module.
            ModuleData.MODULE_HEADER_POS_ENDIANISM = ModuleData.MODULE_CMDHEADERSIZE + 4;
            // Offset 4101, the last byte of the combined header, so the scramble byte sits just
            // before the payload.
            ModuleData.MODULE_HEADER_POS_SCRAMBLE = ModuleData.MODULE_CMDHEADERSIZE + 4095;
            // Offset 4102, equal to MODULE_HEADERSIZE, so decoding starts on the first byte after
            // the header.
            ModuleData.MODULE_STARTDATA = ModuleData.MODULE_HEADER_POS_SCRAMBLE + 1;

            ModuleData.MODULE_HPARAM_REL = ConsoleManager.DecodeText(1057309375, 4, null);
            ModuleData.MODULE_HPARAM_MOD_ID = ConsoleManager.DecodeText(1057309319, 7, null);
            ModuleData.MODULE_HPARAM_DATE = ConsoleManager.DecodeText(1057309326, 4, null);
            ModuleData.MODULE_HPARAM_CODE = ConsoleManager.DecodeText(1057309334, 4, null);
            ModuleData.MODULE_HPARAM_FACTORY = ConsoleManager.DecodeText(1057309343, 5, null);
            ModuleData.MODULE_HPARAM_NOTE = ConsoleManager.DecodeText(1057309537, 6, null);
            ModuleData.MODULE_HPARAM_FILE_SIZE = ConsoleManager.DecodeText(1057309543, 8, null);
            ModuleData.MODULE_HPARAM_ENMODE = ConsoleManager.DecodeText(1057309563, 1, null);

            ModuleData.MODULE_SUBMOD_FNT = ConsoleManager.DecodeText(1057309505, 5, null);
        }

        /// <summary>
        /// A fresh instance has no buffers and ModuleModID NONE until a load succeeds. SubModInfo
        /// is created here so DecodingBufferExtractInfo and GetFileInfo never see null.
        /// </summary>
        public ModuleData()
        {
            this.DataCompressed = false;
            this.DataBufferFromFile = null;
            this.DataBufferDecrypted = null;
            this.HeaderBuffer = null;
            this.ModuleScrambleByte = 0;
            this.SubModInfo = new List<string>();
            this.ModuleModID = ModulesAvailable.ModuleType.NONE;
        }

        /// <summary>
        /// Returns false on any I/O error, on a failed header copy, or when any validation step
        /// fails; each failing step is logged. Unlike LoadModuleFromMemory, it tolerates a header
        /// that does not start at offset 0 by scanning for it.
        /// </summary>
        public bool LoadModuleFromFile(string filename)
        {
            FileStream fs = null;
            BinaryReader br = null;
            int headerOffset = 0;

            try
            {
                fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                br = new BinaryReader(fs);
                this.DataBufferFromFile = new byte[br.BaseStream.Length];
                // Reads the whole file in one call, so the file must fit in memory and be shorter
                // than int.MaxValue bytes.
                this.DataBufferFromFile = br.ReadBytes((int)br.BaseStream.Length);

                // The working copy starts equal to the raw data, so an unencrypted module ends up
                // with identical buffers.
                this.DataBufferDecrypted = new byte[this.DataBufferFromFile.Length];
                Array.Copy(this.DataBufferFromFile, 0, this.DataBufferDecrypted, 0, this.DataBufferDecrypted.Length);

                // The marker is only searched for when it is not already at its normal position,
                // which leaves headerOffset at 0 for well-formed files.
                if (this.DataBufferFromFile[ModuleData.MODULE_HEADER_POS_ENDIANISM] != 0x42 &&
                    this.DataBufferFromFile[ModuleData.MODULE_HEADER_POS_ENDIANISM] != 0x4c)
                {
                    // Scans the first kilobyte for a marker byte followed by a fixed four-byte
                    // sequence, and stops at the first match.
                    for (int i = 5; i < 1024; i++)
                    {
                        if ((this.DataBufferFromFile[i] == 0x42 || this.DataBufferFromFile[i] == 0x4c) &&
                            this.DataBufferFromFile[i + 1] == 0x52 &&
                            this.DataBufferFromFile[i + 2] == 0x45 &&
                            this.DataBufferFromFile[i + 3] == 0x4c &&
                            this.DataBufferFromFile[i + 4] == 0x3a)
                        {
                            // A match at i means the marker sits at i, so subtracting the marker's
                            // normal position (10) puts the header start at i - 10. For example, a
                            // match at 26 gives headerOffset 16.
                            headerOffset = i - 10;
                            break;
                        }
                    }
                    // The checksum, the size check and decoding read the module from its header
                    // on, so whatever precedes the header is cut off both buffers.
                    this.DataBufferFromFile = this.DataBufferFromFile.Skip(headerOffset).ToArray();
                    this.DataBufferDecrypted = this.DataBufferDecrypted.Skip(headerOffset).ToArray();
                    headerOffset = 0;
                }

                this.HeaderBuffer = new byte[ModuleData.MODULE_HEADERSIZE];
                // Throws when the file is shorter than headerOffset + 4102 bytes. The catch below
                // turns that into a false return.
                Array.Copy(this.DataBufferFromFile, headerOffset, this.HeaderBuffer, 0, ModuleData.MODULE_HEADERSIZE);

                if (br != null)
                    br.Close();
                if (fs != null)
                    fs.Close();
            }
            catch (Exception)
            {
                // Both readers are closed on failure too, so a rejected file is not left open.
                if (br != null)
                    br.Close();
                if (fs != null)
                    fs.Close();
                return false;
            }

            // Rechecks the marker at the adjusted offset, which rejects files where the scan found
            // nothing and the byte at position 10 is still wrong.
            if (this.DataBufferFromFile[headerOffset + ModuleData.MODULE_HEADER_POS_ENDIANISM] != 0x42 &&
                this.DataBufferFromFile[headerOffset + ModuleData.MODULE_HEADER_POS_ENDIANISM] != 0x4c)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                                 GeneratedInternalTypeHelper.DecodeString(2, 1734061574, null));
                return false;
            }
            if (!this.CheckSumOk())
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                                 GeneratedInternalTypeHelper.DecodeString(4, 1734061615, null));
                return false;
            }
            // Must run before decoding, because it sets the encryption mode, the scramble byte and
            // the module type that DecodingBufferExtractInfo uses.
            if (!this.ExtractModuleHeaderParams())
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                                 GeneratedInternalTypeHelper.DecodeString(4, 1734062069, filename));
                return false;
            }
            if (!this.DecodingBufferExtractInfo())
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                                 GeneratedInternalTypeHelper.DecodeString(5, 1734061974, filename));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same pipeline as LoadModuleFromFile, but the header is always taken from offset 0 with
        /// no marker scan. A buffer shorter than 4102 bytes makes the header copy throw, because
        /// there is no try block here.
        /// </summary>
        public bool LoadModuleFromMemory(byte[] bModuleFileBuffer)
        {
            // Copies the caller's array, so later changes to it do not affect the loaded module.
            this.DataBufferFromFile = new byte[bModuleFileBuffer.Length];
            Array.Copy(bModuleFileBuffer, 0,
                        this.DataBufferFromFile, 0, bModuleFileBuffer.Length);

            this.DataBufferDecrypted = new byte[this.DataBufferFromFile.Length];
            Array.Copy(this.DataBufferFromFile, 0, this.DataBufferDecrypted, 0, this.DataBufferDecrypted.Length);

            this.HeaderBuffer = new byte[ModuleData.MODULE_HEADERSIZE];
            Array.Copy(this.DataBufferFromFile, 0, this.HeaderBuffer, 0, ModuleData.MODULE_HEADERSIZE);

            // The marker must be at its fixed position, because no scan is done for in-memory
            // images.
            if (this.DataBufferFromFile[ModuleData.MODULE_HEADER_POS_ENDIANISM] != 0x42 &&
                this.DataBufferFromFile[ModuleData.MODULE_HEADER_POS_ENDIANISM] != 0x4c)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                                 GeneratedInternalTypeHelper.DecodeString(5, 1734061569, null));
                return false;
            }
            if (!this.CheckSumOk())
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                                 GeneratedInternalTypeHelper.DecodeString(1, 1734061610, null));
                return false;
            }
            if (!this.ExtractModuleHeaderParams())
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                                 GeneratedInternalTypeHelper.DecodeString(3, 1734062066, null));
                return false;
            }
            if (!this.DecodingBufferExtractInfo())
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                                 GeneratedInternalTypeHelper.DecodeString(0, 1734061971, null));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds display lines in a fixed order: separator, module name, release, factory, note,
        /// code, separator, then any sub-module lines. It reads only fields set during loading, so
        /// on a fresh instance the fields print empty and the name falls to the default branch.
        /// </summary>
        public string[] GetFileInfo()
        {
            List<string> lFileInfo = new List<string>();
            string moduleName;

            // Maps the parsed module type to a display name. NONE, OTHER and any type not listed
            // all use the final branch.
            if (this.ModuleModID == ModulesAvailable.ModuleType.FLASHDISK)
                moduleName = SetDateTimeTag.DecodeLiteral(null, 8, 1553388576);
            else if (this.ModuleModID == ModulesAvailable.ModuleType.FONTS)
                moduleName = SetDateTimeTag.DecodeLiteral(null, 7, 1553388637);
            else if (this.ModuleModID == ModulesAvailable.ModuleType.RFID_HF)
                moduleName = SetDateTimeTag.DecodeLiteral(null, 5, 1553388625);
            else if (this.ModuleModID == ModulesAvailable.ModuleType.RFID_UHF)
                moduleName = SetDateTimeTag.DecodeLiteral(null, 0, 1553388613);
            else if (this.ModuleModID == ModulesAvailable.ModuleType.BLUETOOTH)
                moduleName = App.DecryptString(8, 'y', 7, 1812914215);
            else if (this.ModuleModID == ModulesAvailable.ModuleType.LOGOS)
                moduleName = BlackmarkAutosetTag.DecryptString(15L, 1070616789, 2, 0);
            else if (this.ModuleModID == ModulesAvailable.ModuleType.CAMERA)
                moduleName = SetDateTimeTag.DecodeNameString(3, 782116520, null, typeof(MainWindow.ViewOperation));
            else if (this.ModuleModID == ModulesAvailable.ModuleType.RADIO_ISM)
                moduleName = App.DecryptString(8, '\u00E5', 9, 1812914226);
            else if (this.ModuleModID == ModulesAvailable.ModuleType.FEEDER)
                moduleName = ConsoleManager.DecodeTextObject(1145125906, null, 2);
            else if (this.ModuleModID == ModulesAvailable.ModuleType.BITSTREAM_FPGA)
                moduleName = SetDateTimeTag.DecodeLiteral(null, 2, 1553388649);
            else
                moduleName = App.DecryptString(3, 'M', 13, 1812914246);

            lFileInfo.Add(GenericConst.SEP_LINES);
            lFileInfo.Add(BlackmarkAutosetTag.DecryptString(7L, 1070616740, 0, 0) + moduleName);
            lFileInfo.Add(ConsoleManager.DecodeText(1057315269, 5, null) + this.ModuleRelease);
            lFileInfo.Add(GeneratedInternalTypeHelper.DecodeString(6, 1734062001, null) + this.ModuleFactory);
            lFileInfo.Add(SetDateTimeTag.DecodeNameString(3, 782116568, null, typeof(FontList.UpdateCompleteTableBitmapDelegate)) + this.ModuleNote);
            lFileInfo.Add(ConsoleManager.DecodeTextObject(1145125889, null, 1) + this.ModuleCode);
            lFileInfo.Add(GenericConst.SEP_LINES);
            // SubModInfo is filled by DecodingBufferExtractInfo, and for non-font modules nothing
            // follows the second separator.
            lFileInfo.AddRange(this.SubModInfo);
            return lFileInfo.ToArray();
        }

        /// <summary>
        /// Parses every header field, then validates them in order: release, module id, date, code
        /// and file size. It returns false at the first failure. ModuleModID is only assigned once
        /// the id passes its length check, so an early failure leaves it at its previous value.
        /// </summary>
        public bool ExtractModuleHeaderParams()
        {
            // Each string extraction returns a fallback string instead of throwing when the tag is
            // missing or repeated, so these assignments never fail outright.
            this.ModuleRelease = ModuleData.ExtractStringFieldFromHeader(this, ModuleData.MODULE_HPARAM_REL);
            this.ModuleModIDStr = ModuleData.ExtractStringFieldFromHeader(this, ModuleData.MODULE_HPARAM_MOD_ID);
            this.ModuleDate = ModuleData.ExtractStringFieldFromHeader(this, ModuleData.MODULE_HPARAM_DATE);
            this.ModuleCode = ModuleData.ExtractStringFieldFromHeader(this, ModuleData.MODULE_HPARAM_CODE);

            try
            {
                // The integer parse throws when the field is empty or not numeric. That case is
                // mapped to 0, which the size check below then rejects.
                this.ModuleFileSize = ModuleData.ExtractIntFieldFromHeader(this, ModuleData.MODULE_HPARAM_FILE_SIZE);
            }
            catch (Exception) { this.ModuleFileSize = 0; }

            // Read before the mode field because the fallback for a missing mode depends on it.
            this.ModuleScrambleByte = this.HeaderBuffer[ModuleData.MODULE_HEADER_POS_SCRAMBLE];
            this.ModuleFactory = ModuleData.ExtractStringFieldFromHeader(this, ModuleData.MODULE_HPARAM_FACTORY);
            this.ModuleNote = ModuleData.ExtractStringFieldFromHeader(this, ModuleData.MODULE_HPARAM_NOTE);

            try
            {
                // Any integer is cast without a range check. A value other than 0 or 1 leaves the
                // payload undecoded because DecodingBufferExtractInfo handles only PSW and MODE1.
                this.ModuleEnMode = (EncryptionMode)ModuleData.ExtractIntFieldFromHeader(this, ModuleData.MODULE_HPARAM_ENMODE);
            }
            catch (Exception)
            {
                // With no readable mode field, a zero scramble byte selects PSW and any non-zero
                // value selects NONE.
                if (this.ModuleScrambleByte == 0)
                    this.ModuleEnMode = EncryptionMode.PSW;
                else
                    this.ModuleEnMode = EncryptionMode.NONE;
            }

            if (this.ModuleRelease == null || this.ModuleRelease.Length == 0)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                                 string.Concat(GeneratedInternalTypeHelper.DecodeString(1, 1734061989, null),
                                               ModuleData.MODULE_HPARAM_REL,
                                               SetDateTimeTag.DecodeString(null, 6, 40859825, null),
                                               this.ModuleRelease,
                                               App.DecryptString(7, '\u00CD', 8, 1812914259)));
                return false;
            }

            // The module id must be exactly one character. It is then matched against each type's
            // description string below.
            if (this.ModuleModIDStr == null || this.ModuleModIDStr.Length != 1)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                                 string.Concat(GeneratedInternalTypeHelper.DecodeString(0, 1734061988, null),
                                               ModuleData.MODULE_HPARAM_MOD_ID,
                                               SetDateTimeTag.DecodeString(null, 0, 40859831, null),
                                               this.ModuleModIDStr,
                                               App.DecryptString(7, '\u0088', 4, 1812914259)));
                return false;
            }

            // A single-character id that matches no known description becomes OTHER rather than
            // failing, so unknown module types still load.
            if (string.Compare(this.ModuleModIDStr, GenericFunctions.ToDescription(ModulesAvailable.ModuleType.FLASHDISK)) == 0)
                this.ModuleModID = ModulesAvailable.ModuleType.FLASHDISK;
            else if (string.Compare(this.ModuleModIDStr, GenericFunctions.ToDescription(ModulesAvailable.ModuleType.FONTS)) == 0)
                this.ModuleModID = ModulesAvailable.ModuleType.FONTS;
            else if (string.Compare(this.ModuleModIDStr, GenericFunctions.ToDescription(ModulesAvailable.ModuleType.RFID_HF)) == 0)
                this.ModuleModID = ModulesAvailable.ModuleType.RFID_HF;
            else if (string.Compare(this.ModuleModIDStr, GenericFunctions.ToDescription(ModulesAvailable.ModuleType.RFID_UHF)) == 0)
                this.ModuleModID = ModulesAvailable.ModuleType.RFID_UHF;
            else if (string.Compare(this.ModuleModIDStr, GenericFunctions.ToDescription(ModulesAvailable.ModuleType.BLUETOOTH)) == 0)
                this.ModuleModID = ModulesAvailable.ModuleType.BLUETOOTH;
            else if (string.Compare(this.ModuleModIDStr, GenericFunctions.ToDescription(ModulesAvailable.ModuleType.LOGOS)) == 0)
                this.ModuleModID = ModulesAvailable.ModuleType.LOGOS;
            else if (string.Compare(this.ModuleModIDStr, GenericFunctions.ToDescription(ModulesAvailable.ModuleType.CAMERA)) == 0)
                this.ModuleModID = ModulesAvailable.ModuleType.CAMERA;
            else if (string.Compare(this.ModuleModIDStr, GenericFunctions.ToDescription(ModulesAvailable.ModuleType.RADIO_ISM)) == 0)
                this.ModuleModID = ModulesAvailable.ModuleType.RADIO_ISM;
            else if (string.Compare(this.ModuleModIDStr, GenericFunctions.ToDescription(ModulesAvailable.ModuleType.FEEDER)) == 0)
                this.ModuleModID = ModulesAvailable.ModuleType.FEEDER;
            else if (string.Compare(this.ModuleModIDStr, GenericFunctions.ToDescription(ModulesAvailable.ModuleType.BITSTREAM_FPGA)) == 0)
                this.ModuleModID = ModulesAvailable.ModuleType.BITSTREAM_FPGA;
            else
                this.ModuleModID = ModulesAvailable.ModuleType.OTHER;

            if (this.ModuleDate == null || this.ModuleDate.Length == 0)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                                 string.Concat(GeneratedInternalTypeHelper.DecodeString(7, 1734061987, null),
                                               ModuleData.MODULE_HPARAM_DATE,
                                               SetDateTimeTag.DecodeString(null, 5, 40859826, null),
                                               this.ModuleDate,
                                               App.DecryptString(1, 'e', 5, 1812914261)));
                return false;
            }

            if (this.ModuleCode == null || this.ModuleCode.Length == 0)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                                 string.Concat(GeneratedInternalTypeHelper.DecodeString(5, 1734061985, null),
                                               ModuleData.MODULE_HPARAM_CODE,
                                               SetDateTimeTag.DecodeString(null, 0, 40859831, null),
                                               this.ModuleCode,
                                               App.DecryptString(6, '\u008A', 8, 1812914258)));
                return false;
            }

            // A size of 0 covers both an explicit zero and a size field that could not be parsed.
            if (this.ModuleFileSize == 0)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                                 string.Concat(GeneratedInternalTypeHelper.DecodeString(0, 1734061988, null),
                                               ModuleData.MODULE_HPARAM_FILE_SIZE,
                                               SetDateTimeTag.DecodeString(null, 7, 40859824, null),
                                               this.ModuleFileSize,
                                               App.DecryptString(3, '\u00C5', 0, 1812914263)));
                return false;
            }

            // The declared size must equal the image length without the 6-byte command header and
            // the 6-byte footer. For example, a 10012-byte buffer requires the header to declare
            // 10000.
            if (this.ModuleFileSize != (this.DataBufferFromFile.Length -
                                        (ModuleData.MODULE_CMDHEADERSIZE + ModuleData.MODULE_CMDFOOTERSIZE)))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                                 string.Concat(GeneratedInternalTypeHelper.DecodeString(1, 1734061989, null),
                                               ModuleData.MODULE_HPARAM_FILE_SIZE,
                                               SetDateTimeTag.DecodeString(null, 0, 40859831, null),
                                               this.ModuleFileSize,
                                               UiHelpers.DecodeString(null, 4, 1108687548),
                                               this.DataBufferFromFile.Length - (ModuleData.MODULE_CMDHEADERSIZE + ModuleData.MODULE_CMDFOOTERSIZE),
                                               ConsoleManager.DecodeTextWide(689606226, 7, 0L)));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Verifies two 16-bit checksums stored big-endian in the last four bytes: a plain byte
        /// sum, and a sum of each byte XORed with its position. Both are computed over the bytes
        /// between the 6-byte command header and the 6-byte footer, so the stored checksums are
        /// never part of their own sums.
        /// </summary>
        public bool CheckSumOk()
        {
            int csStored, csLead, csLag, csXor, cpB, i;

            // Bytes Length-4 and Length-3 hold the byte-sum checksum, high byte first.
            csStored = (DataBufferFromFile[DataBufferFromFile.Length - 4] << 8) |
                        DataBufferFromFile[DataBufferFromFile.Length - 3];
            // Bytes Length-2 and Length-1 hold the position-XOR checksum, high byte first.
            csLead = (DataBufferFromFile[DataBufferFromFile.Length - 2] << 8) |
                      DataBufferFromFile[DataBufferFromFile.Length - 1];

            csLag = csXor = 0;
            // The loop index counts from 0 at the first byte after the command header, and that
            // index is what is XORed in. For a 14-byte buffer whose bytes 6 and 7 are 0x10 and
            // 0x20, the byte sum is 0x30 and the XOR sum is (0^0x10)+(1^0x21 gives 0x21 from
            // 1^0x20), so 0x31.
            for (i = 0; i < (DataBufferFromFile.Length - (ModuleData.MODULE_CMDHEADERSIZE + ModuleData.MODULE_CMDFOOTERSIZE)); i++)
            {
                cpB = DataBufferFromFile[i + ModuleData.MODULE_CMDHEADERSIZE];
                csLag += cpB;
                // Each term is cut to 16 bits before it is added, so positions above 65535 wrap
                // around in the XOR.
                csXor += (ushort)(i ^ (ushort)cpB);
            }

            // Both sums are reduced to 16 bits only at the end. The int accumulators cannot
            // overflow for any buffer an int length can describe.
            csLag &= 0xFFFF;
            csXor &= 0xFFFF;

            // The byte sum is checked first, so a buffer failing both checks logs only this
            // mismatch.
            if (csStored != csLag)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                                 string.Concat(ConsoleManager.DecodeTextObject(1145126130, null, 3),
                                               csStored,
                                               App.DecryptString(4, '\r', 4, 1812914262),
                                               csLag,
                                               SetDateTimeTag.DecodeNameString(0, 782116554, null, typeof(MainWindow.SettingsLoadContext))));
                return false;
            }

            if (csLead != csXor)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                                 string.Concat(ConsoleManager.DecodeTextWide(689606233, 1, 9L),
                                               csLead,
                                               App.DecryptString(5, '\u00F0', 13, 1812914263),
                                               csXor,
                                               SetDateTimeTag.DecodeNameString(6, 782116556, null, typeof(PrinterUpgrader.ResetState))));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Decodes the payload according to ModuleEnMode, then rebuilds SubModInfo. It relies on
        /// ExtractModuleHeaderParams having run. It returns false only when a decoding routine
        /// reports failure, in which case DataBufferDecrypted is left unchanged.
        /// </summary>
        public bool DecodingBufferExtractInfo()
        {
            // Decoding works on a separate copy, so the shared buffer is only overwritten after
            // the routine reports success.
            byte[] o_FILE = new byte[DataBufferDecrypted.Length];
            Array.Copy(DataBufferDecrypted, o_FILE, DataBufferDecrypted.Length);

            if (this.ModuleEnMode == ModuleData.EncryptionMode.MODE1)
            {
                // The region runs from offset 4102 up to the footer. For a 10000-byte image that
                // is 10000 - 4108 = 5892 bytes, ending at index 9994, so the 6 footer bytes are
                // left untouched.
                if (!ByteScrambler.EncodeBlock(ModuleScrambleByte, ref o_FILE,
                                               ModuleData.MODULE_STARTDATA,
                                               o_FILE.Length - (ModuleData.MODULE_HEADERSIZE + ModuleData.MODULE_CMDFOOTERSIZE)))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                                     SetDateTimeTag.DecodeLiteral(null, 8, 1553388699));
                    return false;
                }
                Array.Copy(o_FILE, DataBufferDecrypted, DataBufferDecrypted.Length);
                // After decoding, the scramble-byte position in the decrypted copy is set to zero,
                // while DataBufferFromFile keeps the original value.
                DataBufferDecrypted[ModuleData.MODULE_HEADER_POS_SCRAMBLE] = (byte)0x00;
            }
            else if (this.ModuleEnMode == ModuleData.EncryptionMode.PSW)
            {
                // Same region and key as the MODE1 branch, using the PSW routine instead.
                if (!EncryptionPSW.DecryptionBuffer(ModuleScrambleByte, ref o_FILE,
                                                    ModuleData.MODULE_STARTDATA,
                                                    o_FILE.Length - (ModuleData.MODULE_HEADERSIZE + ModuleData.MODULE_CMDFOOTERSIZE)))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                                     SetDateTimeTag.DecodeLiteral(null, 4, 1553388723));
                    return false;
                }
                Array.Copy(o_FILE, DataBufferDecrypted, DataBufferDecrypted.Length);
                DataBufferDecrypted[ModuleData.MODULE_HEADER_POS_SCRAMBLE] = (byte)0x00;
            }

            // Cleared before refilling, so loading twice into one instance does not duplicate
            // lines.
            SubModInfo.Clear();

            // Only font modules get sub-module lines: two fixed heading lines followed by one line
            // per embedded font found.
            if (this.ModuleModID == ModulesAvailable.ModuleType.FONTS)
            {
                SubModInfo.Add(ConsoleManager.DecodeText(1057311292, 5, null));
                SubModInfo.Add(ConsoleManager.DecodeTextObject(1145126099, null, 5));
                this.SubModInfo.AddRange(this.CheckForFontsSubbMod());
            }

            return true;
        }

        /// <summary>
        /// Searches the decoded payload, from the start of the data onwards, for every occurrence
        /// of the font tag and returns one display line per hit. It returns an empty array when
        /// there are none. It reads DataBufferDecrypted, so it must run after decoding.
        /// </summary>
        private string[] CheckForFontsSubbMod()
        {
            string otab;
            List<string> ret = new List<string>();
            List<int> lfound = null;

            lfound = GenericFunctions.FindString(this.DataBufferDecrypted, ModuleData.MODULE_STARTDATA, MODULE_SUBMOD_FNT);
            if (lfound == null || lfound.Count == 0)
                return ret.ToArray();

            for (int i = 0; i < lfound.Count; i++)
            {
                int k = lfound[i];
                otab = ConsoleManager.DecodeText(1057311292, 5, null);

                // The name is taken from up to 16 bytes that follow the tag, stopping early at the
                // first zero byte. Each byte is widened directly to a char.
                for (int j = 0; j < 16; j++)
                {
                    if (this.DataBufferDecrypted[k + j + MODULE_SUBMOD_FNT.Length] == 0)
                        break;
                    otab += (char)this.DataBufferDecrypted[k + j + MODULE_SUBMOD_FNT.Length];
                }

                // The byte 0x1a (26) past the tag start selects whether extra info is added. For a
                // tag at 5000, that is byte 5026, and the count below is read from byte 5037.
                if (this.DataBufferDecrypted[k + 0x1a] == 0x4E)
                {
                    // The count is a single byte, so it ranges from 0 to 255.
                    int nChars = this.DataBufferDecrypted[k + 0x25];
                    string charsInfo = SetDateTimeTag.DecodeString(null, 1, 40857949, null) +
                                       nChars.ToString() +
                                       ConsoleManager.DecodeText(1057310962, 3, null);
                    otab = otab +
                           SetDateTimeTag.DecodeNameString(4, 782118549, null, typeof(PrinterUpgrade.UpgradeHelper)) +
                           charsInfo +
                           BlackmarkAutosetTag.DecryptString(14L, 1070618981, 7, 2);
                }

                ret.Add(UiHelpers.DecodeString(null, 3, 1108687526) + otab);
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Wraps the string extraction and converts the result with int.Parse. It throws on an
        /// empty value and on non-numeric text, and the callers rely on that to fall back to
        /// defaults.
        /// </summary>
        public static int ExtractIntFieldFromHeader(ModuleData modData, string strToFind)
        {
            int value = 0;
            string field = ModuleData.ExtractStringFieldFromHeader(modData, strToFind);

            if (field == null || field.Length == 0)
                throw new Exception();

            // int.Parse uses the current culture and rejects surrounding non-numeric characters,
            // so the header value must be plain digits apart from what the cleanup step removes.
            value = int.Parse(field);
            return value;
        }

        /// <summary>
        /// Locates a tag in the header and returns the cleaned text from just after the tag up to
        /// the next byte of value 10. It logs the value it found. On a missing or repeated tag, or
        /// when no terminator follows, it logs the problem and returns a fixed fallback string
        /// instead of throwing.
        /// </summary>
        public static string ExtractStringFieldFromHeader(ModuleData modData, string strToFind)
        {
            List<int> lfound = null;

            lfound = GenericFunctions.FindString(modData.HeaderBuffer, strToFind);
            // The tag must occur exactly once. A duplicate is rejected like a missing tag, because
            // the value would be ambiguous.
            if (lfound == null || lfound.Count != 1)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                                 strToFind + ConsoleManager.DecodeText(1057315282, 3, strToFind));
                return ConsoleManager.DecodeText(1057311295, 6, strToFind);
            }

            // The value starts right after the tag. For a tag of length 4 found at 100, reading
            // starts at 104.
            int start = lfound[0] + strToFind.Length;
            byte[] terminator = new byte[1];
            terminator[0] = 10;
            // Searches for the terminator only from the value start, so a byte of value 10 earlier
            // in the header does not end the field.
            lfound = GenericFunctions.FindBytePattern(modData.HeaderBuffer, start, terminator);
            if (lfound == null || lfound.Count == 0)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                                 strToFind + SetDateTimeTag.DecodeNameString(0, 782116598, null, typeof(UIToolsOpButtonMinus.MinusButtonState)));
                return ConsoleManager.DecodeText(1057311281, 8, null);
            }

            int end = lfound[0];
            // The length is end - start, so the terminator is excluded. A terminator directly
            // after the tag gives an empty value, which the callers then reject.
            string value = GenericFunctions.ConvertBufferToStringAndClean(modData.HeaderBuffer, start, end - start);
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                             string.Concat(ConsoleManager.DecodeText(1057315287, 8, strToFind),
                                           strToFind,
                                           ConsoleManager.DecodeTextObject(1145126082, null, 5),
                                           value));
            return value;
        }
    }
}
