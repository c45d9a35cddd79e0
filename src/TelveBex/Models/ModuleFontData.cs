/*
 * Data behind the font module editor. A module image (from a file, a PSW package or the printer)
 * is loaded and validated by ModuleData; every font sub-module found in its decoded payload is
 * parsed into a FontData with one CharData per glyph. Edited glyphs live in those CharData
 * buffers; SaveModuleToFile writes them back over the payload, encodes it again and rewrites the
 * checksums. A CFN file holds one font entry in the same layout.
 *
 * Font entry layout, offsets from the start of the sub-module tag (tag, 16-byte name, type byte
 * at 0x1a and character count at 0x25 as ModuleData reads them; the other offsets are this
 * class's choice, multi-byte values big-endian like the module checksums):
 *   0x00 tag, then the name (up to 16 bytes, zero padded)
 *   0x15 FontID            0x16 TotalFontSize (4)   0x1a FontType        0x1b HeaderDim
 *   0x1c SizeX             0x1d SizeY               0x1e ByteOrder       0x1f Codepage (2)
 *   0x21 PosScriptD        0x22 PosScriptS          0x23 Baseline        0x24 AsciiStart
 *   0x25 character count   0x26..0x29 Sx/Dx/Up/Dw margins (signed)    0x2a CharStart (2)
 *   0x2c CharEnd (2)       0x2e TabStartAddr        0x2f TabEndAddr      0x30 CommandIndex (4)
 * The glyphs follow at HeaderDim bytes from the tag, each one CharData.FontBuffer: rows of
 * (SizeX+7)/8 bytes for the Normal/China types, columns of (SizeY+DwMargin+7)/8 bytes for ROT90CW.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PrinterUpgrade;
using TelveBex.Models.ModuleItems;

namespace TelveBex.Models
{
    public class ModuleFontData
    {
        public ModuleFileData moduleData;

        /// <summary>The loaded module image; its decoded buffer holds the font entries.</summary>
        private ModuleData module;

        public bool LoadModuleFromFile(string filename, bool showAllFonts)
        {
            this.module = new ModuleData();
            if (!this.module.LoadModuleFromFile(filename))
                return false;
            return this.ExtractFonts(showAllFonts);
        }

        public bool LoadModuleFromMemory(byte[] buffer, bool showAllFonts)
        {
            this.module = new ModuleData();
            if (!this.module.LoadModuleFromMemory(buffer))
                return false;
            return this.ExtractFonts(showAllFonts);
        }

        /// <summary>
        /// Fills moduleData with the fonts of the decoded payload. Without showAllFonts only the
        /// Normal fonts (the ones the module summary describes) are listed; the China and ROT90CW
        /// fonts are added with it. Other types are never listed, CharData cannot draw them.
        /// </summary>
        private bool ExtractFonts(bool showAllFonts)
        {
            byte[] buf = this.module.DataBufferDecrypted;
            int end = buf.Length - ModuleData.MODULE_CMDFOOTERSIZE;
            this.moduleData = new ModuleFileData();
            this.moduleData.fontData = new List<FontData>();

            foreach (int pos in GenericFunctions.FindString(buf, ModuleData.MODULE_STARTDATA, ModuleData.MODULE_SUBMOD_FNT))
            {
                FontData font = ModuleFontData.ParseFont(buf, pos, end);
                if (font == null)
                    continue;
                if (!showAllFonts && font.FontType != FontData.FONTTYPE_NORMAL)
                    continue;
                this.moduleData.fontData.Add(font);
            }
            return this.moduleData.fontData.Count > 0;
        }

        /// <summary>
        /// Reads the font entry whose tag starts at pos. Returns null for an unhandled type or an
        /// entry whose header or glyphs would run past end (a tag match that is not an entry).
        /// </summary>
        private static FontData ParseFont(byte[] buf, int pos, int end)
        {
            if (pos + 0x34 > end)
                return null;
            FontData font = new FontData();
            font.FontType = buf[pos + 0x1a];
            if (font.FontType != FontData.FONTTYPE_NORMAL && font.FontType != FontData.FONTTYPE_CHINA &&
                font.FontType != FontData.FONTTYPE_ROT90CW)
                return null;

            font.Name = string.Empty;
            for (int j = 0; j < 16; j++)
            {
                byte c = buf[pos + ModuleData.MODULE_SUBMOD_FNT.Length + j];
                if (c == 0)
                    break;
                font.Name += (char)c;
            }
            font.positionFontIntoMemory = pos;
            font.FontID = buf[pos + 0x15];
            font.TotalFontSize = (buf[pos + 0x16] << 24) | (buf[pos + 0x17] << 16) | (buf[pos + 0x18] << 8) | buf[pos + 0x19];
            font.HeaderDim = buf[pos + 0x1b];
            font.SizeX = buf[pos + 0x1c];
            font.SizeY = buf[pos + 0x1d];
            font.ByteOrder = buf[pos + 0x1e];
            font.Codepage = (buf[pos + 0x1f] << 8) | buf[pos + 0x20];
            font.PosScriptD = buf[pos + 0x21];
            font.PosScriptS = buf[pos + 0x22];
            font.Baseline = buf[pos + 0x23];
            font.AsciiStart = buf[pos + 0x24];
            font.AsciiEnd = font.AsciiStart + buf[pos + 0x25] - 1;
            font.SxMargin = (sbyte)buf[pos + 0x26];
            font.DxMargin = (sbyte)buf[pos + 0x27];
            font.UpMargin = (sbyte)buf[pos + 0x28];
            font.DwMargin = (sbyte)buf[pos + 0x29];
            font.CharStart = (buf[pos + 0x2a] << 8) | buf[pos + 0x2b];
            font.CharEnd = (buf[pos + 0x2c] << 8) | buf[pos + 0x2d];
            font.TabStartAddr = buf[pos + 0x2e];
            font.TabEndAddr = buf[pos + 0x2f];
            Array.Copy(buf, pos + 0x30, font.CommandIndex, 0, 4);
            font.positionFontDataIntoMemory = pos + font.HeaderDim;

            int nChars = font.FontType == FontData.FONTTYPE_CHINA ? font.CharEnd - font.CharStart + 1 : font.AsciiEnd - font.AsciiStart + 1;
            int numBytesX = (font.SizeX + 7) / 8;
            int numBytesY = (font.SizeY + Math.Max(0, font.DwMargin) + 7) / 8;
            int charSize = font.FontType == FontData.FONTTYPE_ROT90CW ? numBytesY * font.SizeX : numBytesX * font.SizeY;
            if (nChars < 0 || font.positionFontDataIntoMemory + nChars * charSize > end)
                return null;

            font.charData = new List<CharData>();
            for (int i = 0; i < nChars; i++)
            {
                CharData cd = new CharData(font.FontType);
                cd.parent = font;
                cd.SizeX = font.SizeX;
                cd.SizeY = font.SizeY;
                cd.NumBytesX = numBytesX;
                cd.NumBytesY = numBytesY;
                cd.FontBuffer = new byte[charSize];
                Array.Copy(buf, font.positionFontDataIntoMemory + i * charSize, cd.FontBuffer, 0, charSize);
                font.charData.Add(cd);
            }
            // Callers drop the last two characters of this line.
            font.FontInfoString = string.Format("{0} {1}x{2}\r\n", font.Name, font.SizeX, font.SizeY);
            return font;
        }

        /// <summary>
        /// Reads a CFN file: one font entry (tag, header, glyphs) as in a module. Throws
        /// InvalidDataException when the file holds no readable entry, as its callers expect.
        /// </summary>
        public FontData LoadCFNFromFile(string filename)
        {
            byte[] buf = File.ReadAllBytes(filename);
            List<int> found = GenericFunctions.FindString(buf, 0, ModuleData.MODULE_SUBMOD_FNT);
            FontData font = found.Count == 0 ? null : ModuleFontData.ParseFont(buf, found[0], buf.Length);
            if (font == null)
                throw new InvalidDataException();
            return font;
        }

        /// <summary>
        /// Writes the edited glyphs back over the decoded payload, encodes it again with the
        /// module's mode and scramble byte, recomputes both checksums and saves the image, so the
        /// file loads again through ModuleData.
        /// </summary>
        public bool SaveModuleToFile(string filename)
        {
            try
            {
                byte[] buf = new byte[this.module.DataBufferDecrypted.Length];
                Array.Copy(this.module.DataBufferDecrypted, buf, buf.Length);
                foreach (FontData font in this.moduleData.fontData)
                {
                    byte[] glyphs = font.GetFontsBuffer();
                    Array.Copy(glyphs, 0, buf, font.positionFontDataIntoMemory, glyphs.Length);
                }

                int length = buf.Length - (ModuleData.MODULE_HEADERSIZE + ModuleData.MODULE_CMDFOOTERSIZE);
                if (this.module.ModuleEnMode == ModuleData.EncryptionMode.MODE1)
                {
                    ByteScrambler.EncodeBlock(this.module.ModuleScrambleByte, ref buf, ModuleData.MODULE_STARTDATA, length);
                    buf[ModuleData.MODULE_HEADER_POS_SCRAMBLE] = (byte)this.module.ModuleScrambleByte;
                }
                else if (this.module.ModuleEnMode == ModuleData.EncryptionMode.PSW)
                {
                    EncryptionPSW.EncryptionBuffer(this.module.ModuleScrambleByte, ref buf, ModuleData.MODULE_STARTDATA, length);
                    buf[ModuleData.MODULE_HEADER_POS_SCRAMBLE] = (byte)this.module.ModuleScrambleByte;
                }

                // Same sums as ModuleData.CheckSumOk, over the bytes between command header and
                // footer, stored high byte first in the last four bytes.
                int csSum = 0, csXor = 0;
                for (int i = 0; i < buf.Length - (ModuleData.MODULE_CMDHEADERSIZE + ModuleData.MODULE_CMDFOOTERSIZE); i++)
                {
                    int b = buf[i + ModuleData.MODULE_CMDHEADERSIZE];
                    csSum += b;
                    csXor += (ushort)(i ^ (ushort)b);
                }
                buf[buf.Length - 4] = (byte)(csSum >> 8);
                buf[buf.Length - 3] = (byte)csSum;
                buf[buf.Length - 2] = (byte)(csXor >> 8);
                buf[buf.Length - 1] = (byte)csXor;

                File.WriteAllBytes(filename, buf);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public string[] GetFontsList()
        {
            List<string> names = new List<string>();
            foreach (FontData font in this.moduleData.fontData)
                names.Add(font.Name);
            return names.ToArray();
        }

        public string[] GetFontsInfo()
        {
            List<string> infos = new List<string>();
            foreach (FontData font in this.moduleData.fontData)
                infos.Add(font.FontInfoString);
            return infos.ToArray();
        }
    }
}
