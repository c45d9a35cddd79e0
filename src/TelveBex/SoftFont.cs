/*
 * Parses a downloadable printer soft font from a byte array and draws its characters as bitmaps.
 * Load first runs the bytes through PCLStrip, which deletes every sequence that starts with ESC )
 * or ESC ( and ends at the next 'W'. After that the font header begins at offset 0, and each
 * character descriptor comes right after its ESC * c ... E code. Load then reads the header
 * fields, the symbol set and the name, and splits the rest at each ESC * c prefix into
 * SoftFontChar records, stored in Chars sorted by code. GetCharImage searches Chars, so Load must
 * run first.
 */
using System;
using System.Security;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace TelveBex
{
    public class SoftFont
    {
        /// <summary>
        /// Values start at 0 to match the header byte Load casts into this enum; enum casts check
        /// no range, so an unlisted byte is kept as a bare number.
        /// </summary>
        public enum FontType : int
        {
            BIT7_95CHARS = 0,
            BIT8_192CHARS,
            BIT8_256CHARS
        }

        /// <summary>
        /// Filled from single bytes, both in the font header and in each character descriptor,
        /// using the same 0 and 1 values.
        /// </summary>
        public enum FontOrientation : int
        {
            PORTRAIT = 0,
            LANDSCAPE = 1
        }

        public enum FontSpacing : int
        {
            FIXED = 0,
            PROPORTIONAL = 1
        }

        /// <summary>
        /// One downloaded character: the descriptor fields Load reads after its ESC * c ... E code,
        /// plus its raw bitmap rows.
        /// </summary>
        public class SoftFontChar
        {
            
            private int code;
            /// <summary>
            /// Decimal number built from the ASCII digits between the ESC * c prefix and the 'E';
            /// GetCharImage compares it with a char.
            /// </summary>
            public int CharCode
            {
                get => this.code;
                set => this.code = value;
            }

            private int format;
            public int Format
            {
                get => format;
                set => format = value;
            }

            /// <summary>
            /// True only when the descriptor byte after Format equals 1; any other value gives
            /// false.
            /// </summary>
            private bool continuation;
            public bool Continuation
            {
                get => continuation;
                set => continuation = value;
            }

            private FontOrientation orientation;
            public FontOrientation Orientation
            {
                get => orientation;
                set => orientation = value;
            }

            /// <summary>
            /// LeftOffset, TopOffset and DeltaX are read as signed 16-bit values, so bytes 0xFF
            /// 0xFE become -2; CharWidth and CharHeight stay unsigned.
            /// </summary>
            private int leftOffset;
            public int LeftOffset
            {
                get => leftOffset;
                set => leftOffset = value;
            }

            private int topOffset;
            public int TopOffset
            {
                get => topOffset;
                set => topOffset = value;
            }

            private int charWidth;
            public int CharWidth
            {
                get => charWidth;
                set => charWidth = value;
            }

            private int charHeight;
            public int CharHeight
            {
                get => charHeight;
                set => charHeight = value;
            }

            private int deltaX;
            public int DeltaX
            {
                get => deltaX;
                set => deltaX = value;
            }

            /// <summary>
            /// CharWidth rounded up to whole bytes: a width of 10 gives 2, and the low 6 bits of
            /// each row's second byte are padding.
            /// </summary>
            private int numberBytesRow;
            public int NumberBytesRow
            {
                get => numberBytesRow;
                set => numberBytesRow = value;
            }

            /// <summary>
            /// Row-major bitmap of CharHeight rows, each NumberBytesRow bytes long; within a byte
            /// the highest bit is the leftmost pixel.
            /// </summary>
            private byte[] charData;
            public byte[] CharData
            {
                get => charData;
                set => charData = value;
            }
        }



        /// <summary>
        /// Load builds this from header bytes 48 to 62 by appending to whatever Name already holds,
        /// then trims it.
        /// </summary>
        private string name;
        public string Name
        {
            get => name;
            set => name = value;
        }

        private FontType type;
        public FontType Type
        {
            get => type;
            set => type = value;
        }

        private int baseline;
        public int Baseline
        {
            get => baseline;
            set => baseline = value;
        }

        private int cellWidth;
        public int CellWidth
        {
            get => cellWidth;
            set => cellWidth = value;
        }

        private int cellHeight;
        public int CellHeight
        {
            get => cellHeight;
            set => cellHeight = value;
        }

        private FontOrientation orientation;
        public FontOrientation Orientation
        {
            get => orientation;
            set => orientation = value;
        }

        private FontSpacing spacing;
        public FontSpacing Spacing
        {
            get => spacing;
            set => spacing = value;
        }
        
        /// <summary>
        /// Raw big-endian word from header bytes 14 and 15; bytes 0x01 0x15 give 277.
        /// </summary>
        private int symbolSet;
        public int SymbolSet
        {
            get => this.symbolSet;
            set => this.symbolSet = value;
        }

        /// <summary>
        /// Left unchanged when Load finds no matching table entry.
        /// </summary>
        private string symbolSetDescription;
        public string SymbolSetDescription
        {
            get => symbolSetDescription;
            set => symbolSetDescription = value;
        }

        /// <summary>
        /// Null until Load runs, then sorted ascending by CharCode.
        /// </summary>
        private SoftFontChar[] chars;
        public SoftFontChar[] Chars
        {
            get => chars;
            set => chars = value;
        }

        /// <summary>
        /// Load reads this in groups of three, so its length must stay a multiple of three or the j
        /// + 2 index would run past the end; readonly fixes only the reference, not the entries.
        /// </summary>
        public readonly string[] SYMBOLSETS;

        public SoftFont()
        {
            SYMBOLSETS = new string[] {
                "0N", "PC Multilingual", "ISO United Kingdom",
                "0U", "PC-850",          "ISO Germany",
                "0D", "PC-852",          "ISO French",
                "10U", "PC-8",            "ISO Italy",
                "9U", "PC-8 D/N",        "ISO Spain",
                "9T", "PC-775 (Baltic)",  "ISO Sweden",
                "1U", "Roman-8",         "ISO Denmark/Norway",
                "5T", "PC-1004",         "Windows Baltic",
                "12J", "Japanese JIS",    "ISO Translation",
                "18T", "PC-852 Latin 2",  "DeskTop",
                "19U", "PC-858",          "MS Publishing",
                "9E", "Math-7",          "WordPerfect/Intl.",
                "11U", "PC-8 Greek Alt.", "PsMath",
                "12S", "Shift JIS",       "Windows ANSI"
            };
        }
        /// <summary>
        /// Throws on a null Chars, so Load must have run. Returns null and leaves sfcout untouched
        /// when no character matches. The caller owns the returned bitmap.
        /// </summary>
        public Image GetCharImage(char c, ref SoftFontChar sfcout)
        {
            Bitmap img = null;
            SoftFontChar sfc = null;
            int i;
            for (i = 0; i < this.Chars.Length; i++)
            {
                if (this.Chars[i].CharCode == c)
                    break;
            }
            // i equal to Length means the search ended without a match.
            if (i < this.Chars.Length)
                sfc = this.Chars[i];
            if (sfc == null)
                return null;
            img = new Bitmap(sfc.CharWidth, sfc.CharHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            Graphics gf = Graphics.FromImage(img);
            gf.FillRectangle(Brushes.White, 0, 0, img.Width, img.Height);

            sfcout = sfc;

            int x, y;
            for (y = 0; y < sfc.CharHeight; y++)
            {
                for (x = 0; x < sfc.NumberBytesRow; x++)
                {
                    // With 2 bytes per row, row y = 3 reads bytes 6 and 7; the mask starts at
                    // 0x80, so bit 7 paints pixel x*8 and bit 0 paints x*8+7, and GDI+ clips
                    // padding pixels past CharWidth.
                    byte b = sfc.CharData[y * sfc.NumberBytesRow + x];
                    byte def = 0x80;
                    int xn;
                    for (xn = 0; xn < 8; xn++)
                    {
                        if ((b & def) != 0)
                        {
                            gf.FillRectangle(Brushes.Black, x * 8 + xn, y, 1, 1);
                        }
                        def = (byte)(def >> 1);
                    }
                }
            }

            // Releases only the drawing surface; the bitmap stays alive for the caller.
            gf.Dispose();

            return img;
        }

        /// <summary>
        /// Works on a List copy so ranges can be cut out in place, leaving the input array
        /// unchanged.
        /// </summary>
        private byte[] PCLStrip(byte[] b)
        {
            List<byte> lb = new List<byte>();
            lb.AddRange(b);
            int i;
            // The bound keeps lb[i + 1] in range; a sequence starting in the last three bytes is
            // never examined, and one with no 'W' before that point is kept.
            for (i = 0; i < lb.Count - 3; i++)
            {
                if (lb[i] == 0x1B && lb[i + 1] == 0x29) //ESC
                {
                    int j;
                    for (j = i + 1;
                         j < lb.Count - 3;
                         j++)
                    {
                        if (lb[j] == 'W')
                        {
                            // With ESC at i = 10 and 'W' at j = 15, RemoveRange(10, 6) deletes
                            // both ends and everything between; i-- makes the next pass re-examine
                            // the byte that moved into position 10, so back-to-back commands are
                            // all removed.
                            lb.RemoveRange(i, j - i + 1);
                            i--;
                            break;
                        }
                    }
                } //ESC
                else if (lb[i] == 0x1B && lb[i + 1] == 0x28) //ESC
                {
                    int j;
                    for (j = i + 1;
                         j < lb.Count - 3;
                         j++)
                    {
                        if (lb[j] == 'W')
                        {
                            lb.RemoveRange(i, j - i + 1);
                            i--;
                            break;
                        }
                    }
                }
            }
            return lb.ToArray();
        }

        /// <summary>
        /// Reads fixed offsets in the stripped array with big-endian two-byte values; a too-short
        /// array throws IndexOutOfRangeException rather than the softfont exception.
        /// </summary>
        public void Load(byte[] fontBytes)
        {
            fontBytes = PCLStrip(fontBytes);
            int i = 0;
            int v;
            v = fontBytes[i] << 8 | fontBytes[i + 1];
            i += 2;
            // The first word must be 64; bytes 0x00 0x40 pass.
            if (v != 64)
            {
                throw new Exception("Not a Softfont!");
            }
            // Skips byte 2; type is byte 3, bytes 4-5 are skipped, then baseline, cell width and
            // cell height are words at 6, 8 and 10, orientation is byte 12, spacing byte 13,
            // symbol set bytes 14-15.
            i++;
            this.Type = (FontType)fontBytes[i];
            i++;
            i += 2;
            this.Baseline = fontBytes[i] << 8 | fontBytes[i + 1];
            i += 2;
            this.CellWidth = fontBytes[i] << 8 | fontBytes[i + 1];
            i += 2;
            this.CellHeight = fontBytes[i] << 8 | fontBytes[i + 1];
            i += 2;
            this.Orientation = (FontOrientation)fontBytes[i];
            i++;
            this.Spacing = (FontSpacing)fontBytes[i];
            i++;
            this.SymbolSet = fontBytes[i] << 8 | fontBytes[i + 1];
            int j;
            // Steps three entries at a time, compares the symbol set's code text (value / 32
            // followed by the letter value % 32 + 64, so 277 gives "8U") with the first entry of
            // each group and keeps the second entry of the matching group.
            string symbolSetCode = (this.SymbolSet >> 5).ToString() + (char)((this.SymbolSet & 0x1F) + 64);
            for (j = 0; j < this.SYMBOLSETS.Length; j+=3)
            {
                if (symbolSetCode == this.SYMBOLSETS[j])
                    break;
            }
            if (j < this.SYMBOLSETS.Length)
                this.SymbolSetDescription = this.SYMBOLSETS[j + 1];
            // Fixed 15-byte name field; the loop also leaves i at 63, where the search for
            // character commands begins.
            for (i = 48; i < 63; i++)
            {
                this.Name += (char)fontBytes[i];
            }
            this.Name = this.Name.Trim();

            byte[] CharStart = { 0x1B, 0x2A, 0x63 };
            // Each returned index is used as the position of an ESC * c prefix.
            int[] charIndexes = GenericFunctions.Locate(fontBytes, CharStart, i);
            var lch = new List<SoftFontChar>();
            for (j = 0; j < charIndexes.Length; j++)
            {
                var sProps = new SoftFontChar();

                i = charIndexes[j];
                i += CharStart.Length;

                // Bytes '6' '5' 'E' give 6*10+5 = 65. The cap at prefix position plus 10 allows at
                // most 7 digit bytes; if it stops the loop, the next i++ skips one more byte as
                // though it were the 'E'.
                int code = 0;
                while (fontBytes[i] != 'E')
                {
                    code = code * 10 + (fontBytes[i] - '0');
                    i++;
                    if (i >= charIndexes[j] + 10)
                        break;
                }
                sProps.CharCode = code;
                // Skips the 'E'. The descriptor is then read at fixed offsets: format at 0,
                // continuation at 1, bytes 2-3 skipped, orientation at 4, byte 5 skipped, five
                // words at 6 to 15, bitmap from 16.
                i++;
                sProps.Format = fontBytes[i];
                i++;
                if (fontBytes[i] == 1)
                {
                    sProps.Continuation = true;
                }
                else
                {
                    sProps.Continuation = false;
                }

                i++;
                i += 2;
                sProps.Orientation = (FontOrientation)fontBytes[i];
                i++;
                i++;
                sProps.LeftOffset = (short)(fontBytes[i] << 8 | fontBytes[i + 1]);
                i += 2;
                sProps.TopOffset = (short)(fontBytes[i] << 8 | fontBytes[i + 1]);
                i += 2;
                sProps.CharWidth = fontBytes[i] << 8 | fontBytes[i + 1];
                i += 2;
                sProps.CharHeight = fontBytes[i] << 8 | fontBytes[i + 1];
                i += 2;
                sProps.DeltaX = (short)(fontBytes[i] << 8 | fontBytes[i + 1]);
                i += 2;

                // Width 17 gives 2 + 1 = 3 bytes per row.
                sProps.NumberBytesRow = sProps.CharWidth / 8;
                if (sProps.CharWidth % 8 != 0)
                {
                    sProps.NumberBytesRow += 1;
                }

                // Rejects a bitmap longer than the bytes left, so the copy below cannot read past
                // the array.
                if (sProps.NumberBytesRow * sProps.CharHeight > fontBytes.Length - i)
                {
                    throw new Exception("Not a Softfont!");
                }

                sProps.CharData = new byte[sProps.NumberBytesRow * sProps.CharHeight];

                int k;
                for (k = 0; k < sProps.CharData.Length; k++)
                {
                    sProps.CharData[k] = fontBytes[i];
                    i++;
                }

                lch.Add(sProps);

            }

            // List.Sort is unstable, so characters with equal codes keep no fixed relative order.
            lch.Sort(delegate (SoftFontChar a, SoftFontChar b)
            {
                int ca = a.CharCode;
                int cb = b.CharCode;
                return ca.CompareTo(cb);
            });

            this.Chars = lch.ToArray();

        }

    }
}
