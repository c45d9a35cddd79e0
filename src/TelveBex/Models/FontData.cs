/*
 * Holds one font's metrics, code page, margins and character range, with each character's bitmap
 * kept as a CharData; GetFontsBuffer joins those bitmaps into one contiguous buffer.
 */
using System.Collections.Generic;
using TelveBex.Tools;

namespace TelveBex.Models
{
    public class FontData
    {
        public string Name = Tools.ConsoleManager.DecodeText(1057311290, 3, null);

        public List<CharData> charData;

        public int positionFontIntoMemory;
        public int positionFontDataIntoMemory;
        public int FontID;
        public int TotalFontSize;
        public int HeaderDim;
        public byte FontType;
        public int SizeX;
        public int SizeY;
        public byte ByteOrder;
        public int AsciiStart;
        public int AsciiEnd;
        public int Codepage;
        public byte PosScriptD;
        public byte PosScriptS;
        public int SxMargin;
        public int DxMargin;
        public int UpMargin;
        public int DwMargin;
        public int CharStart;
        public int CharEnd;
        public byte TabStartAddr;
        public byte TabEndAddr;
        public byte Baseline;
        public string FontInfoString;
        public byte[] CommandIndex = new byte[4];

        /// <summary>
        /// These font type codes are static, not const, so any code may change them at run time.
        /// </summary>
        public static int FONTTYPE_NORMAL = 0x4E;
        public static int FONTTYPE_CHINA = 0x43;
        public static int FONTTYPE_ROT90CW = 0x44;

        /// <summary>
        /// Appends each character's FontBuffer in list order, so two characters of 3 and 5 bytes
        /// yield 8 bytes with the first character's bytes first; an empty list yields an empty
        /// array, and charData must be assigned before calling.
        /// </summary>
        public byte[] GetFontsBuffer()
        {
            var list = new List<byte>();
            for (var i = 0; i < charData.Count; i++)
                list.AddRange(charData[i].FontBuffer);
            return list.ToArray();
        }
    }
}
