/*
 * Holds one character's glyph as a packed bit buffer and converts it to and from a 2-D pixel mask,
 * a list of pixel rows, and a preview image. Normal and China types store the glyph row by row,
 * and the ROT90CW type stores it column by column with the bit order flipped vertically. The
 * owning FontData's margins decide how many stored bits are read, and where they land. The parent
 * field must be set before any method here runs, because every conversion reads its margins.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace TelveBex.Models
{
	public class CharData
	{
		/// <summary>
		/// Owning font; DxMargin, UpMargin and DwMargin are read from it on every conversion.
		/// </summary>
		public FontData parent;

		public int FontType;

		public int SizeX;

		public int SizeY;

		/// <summary>
		/// Bytes per pixel row in the Normal/China layout, so row j starts at FontBuffer[j *
		/// NumBytesX].
		/// </summary>
		public int NumBytesX;

		/// <summary>
		/// Bytes per pixel column in the ROT90CW layout, so column k starts at FontBuffer[k *
		/// NumBytesY].
		/// </summary>
		public int NumBytesY;

		/// <summary>
		/// Packed glyph bits, most significant bit first: pixel 0 of a byte is 0x80 and pixel 7 is
		/// 0x01.
		/// </summary>
		public byte[] FontBuffer;

		public CharData(int _fontType)
		{
			this.FontType = _fontType;
		}

		/// <summary>
		/// Returns a [column, row] mask, or null when FontType is none of the three handled types.
		/// </summary>
		public bool[,] GetFontMask()
		{
			bool[,] result = null;
			if (this.FontType == FontData.FONTTYPE_NORMAL || this.FontType == FontData.FONTTYPE_CHINA)
			{
				result = new bool[this.SizeX, this.SizeY];
				// A negative DxMargin trims the right side: with SizeX 12 and DxMargin -2, only
				// columns 0–9 are read and columns 10–11 stay false.
				int num = this.SizeX;
				if (this.parent.DxMargin < 0)
				{
					num += this.parent.DxMargin;
				}
				for (int i = 0; i < num; i++)
				{
					for (int j = 0; j < this.SizeY; j++)
					{
						// Column i sits in byte i / 8 of its row, under mask 0x80 >> (i % 8); for
						// example, i = 10 gives byte 1 and mask 0x20.
						int num2 = i / 8;
						byte b = this.FontBuffer[j * this.NumBytesX + num2];
						byte b2 = 128;
						b2 = (byte)(b2 >> i % 8);
						if ((b & b2) != 0)
						{
							result[i, j] = true;
						}
						else
						{
							result[i, j] = false;
						}
					}
				}
			}
			else if (this.FontType == FontData.FONTTYPE_ROT90CW)
			{
				result = new bool[this.SizeX, this.SizeY];
				// The number of stored bits read per column grows by a positive DwMargin and
				// shrinks by a negative UpMargin, so bits shifted past either edge are still
				// visited and then clipped below.
				int num3 = this.SizeY;
				if (this.parent.UpMargin < 0)
				{
					num3 += this.parent.UpMargin;
				}
				if (this.parent.DwMargin > 0)
				{
					num3 += this.parent.DwMargin;
				}
				for (int k = 0; k < this.SizeX; k++)
				{
					for (int l = 0; l < num3; l++)
					{
						int num5 = l / 8;
						byte b3 = this.FontBuffer[k * this.NumBytesY + num5];
						byte b4 = 128;
						b4 = (byte)(b4 >> l % 8);
						// Stored bit l maps upward from the bottom row, shifted by DwMargin. With
						// SizeY 24 and DwMargin 2, bit 0 gives row 25 and is dropped, bit 2 gives
						// row 23, and bit 25 gives row 0.
						int num4 = this.SizeY - 1 - l + this.parent.DwMargin;
						if (num4 >= 0 && num4 <= this.SizeY - 1)
						{
							if ((b3 & b4) != 0)
							{
								result[k, num4] = true;
							}
							else
							{
								result[k, num4] = false;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns one bool[SizeX] per pixel row, top to bottom. An unhandled FontType yields an
		/// empty list.
		/// </summary>
		public List<bool[]> GetFontMaskList()
		{
			List<bool[]> list = new List<bool[]>();
			if (this.FontType == FontData.FONTTYPE_NORMAL || this.FontType == FontData.FONTTYPE_CHINA)
			{
				int num = this.SizeX;
				if (this.parent.DxMargin < 0)
				{
					num += this.parent.DxMargin;
				}
				for (int i = 0; i < this.SizeY; i++)
				{
					// Columns past the trimmed width are never written, so they stay false.
					bool[] item = new bool[this.SizeX];
					for (int j = 0; j < num; j++)
					{
						int num2 = j / 8;
						byte b = this.FontBuffer[i * this.NumBytesX + num2];
						byte b2 = 128;
						b2 = (byte)(b2 >> j % 8);
						if ((b & b2) != 0)
						{
							item[j] = true;
						}
						else
						{
							item[j] = false;
						}
					}
					list.Add(item);
				}
			}
			else if (this.FontType == FontData.FONTTYPE_ROT90CW)
			{
				// The rotated layout reuses GetFontMask for its margin and clipping rules and only
				// transposes the result into rows.
				bool[,] fontMask = this.GetFontMask();
				for (int k = 0; k < this.SizeY; k++)
				{
					bool[] array = new bool[this.SizeX];
					for (int l = 0; l < this.SizeX; l++)
					{
						array[l] = fontMask[l, k];
					}
					list.Add(array);
				}
			}
			return list;
		}

		/// <summary>
		/// Writes a [column, row] mask back into FontBuffer, the inverse of GetFontMask. Each bit
		/// is set or cleared alone, so other bits sharing the same byte, including trimmed columns,
		/// are kept.
		/// </summary>
		public void SetFontMask(bool[,] bFont)
		{
			if (this.FontType == FontData.FONTTYPE_NORMAL || this.FontType == FontData.FONTTYPE_CHINA)
			{
				int num = this.SizeX;
				if (this.parent.DxMargin < 0)
				{
					num += this.parent.DxMargin;
				}
				for (int i = 0; i < this.SizeY; i++)
				{
					for (int j = 0; j < num; j++)
					{
						int num2 = j / 8;
						byte b = 128;
						b = (byte)(b >> j % 8);
						if (bFont[j, i])
						{
							this.FontBuffer[i * this.NumBytesX + num2] |= b;
						}
						else
						{
							this.FontBuffer[i * this.NumBytesX + num2] &= (byte)(~b);
						}
					}
				}
			}
			else if (this.FontType == FontData.FONTTYPE_ROT90CW)
			{
				for (int k = 0; k < this.SizeX; k++)
				{
					for (int l = 0; l < this.SizeY; l++)
					{
						// Row SizeY-1-l goes to bit position l + DwMargin, which undoes the row
						// formula in GetFontMask. With SizeY 24 and DwMargin 2, row 23 is written
						// to bit 2.
						int num4 = this.SizeY - 1 - l;
						int num5 = l + this.parent.DwMargin;
						int num6 = num5 / 8;
						byte b2 = 128;
						b2 = (byte)(b2 >> num5 % 8);
						if (bFont[k, num4])
						{
							this.FontBuffer[k * this.NumBytesY + num6] |= b2;
						}
						else
						{
							this.FontBuffer[k * this.NumBytesY + num6] &= (byte)(~b2);
						}
					}
				}
			}
		}

		/// <summary>
		/// Same as SetFontMask, but takes rows indexed as blstFont[row][column]. The list needs
		/// SizeY rows, each long enough for the columns written.
		/// </summary>
		public void SetFontMaskList(List<bool[]> blstFont)
		{
			if (this.FontType == FontData.FONTTYPE_NORMAL || this.FontType == FontData.FONTTYPE_CHINA)
			{
				int num = this.SizeX;
				if (this.parent.DxMargin < 0)
				{
					num += this.parent.DxMargin;
				}
				for (int i = 0; i < this.SizeY; i++)
				{
					bool[] array = blstFont[i];
					for (int j = 0; j < num; j++)
					{
						int num2 = j / 8;
						byte b = 128;
						b = (byte)(b >> j % 8);
						if (array[j])
						{
							this.FontBuffer[i * this.NumBytesX + num2] |= b;
						}
						else
						{
							this.FontBuffer[i * this.NumBytesX + num2] &= (byte)(~b);
						}
					}
				}
			}
			else if (this.FontType == FontData.FONTTYPE_ROT90CW)
			{
				for (int k = 0; k < this.SizeX; k++)
				{
					for (int l = 0; l < this.SizeY; l++)
					{
						int y = this.SizeY - 1 - l;
						int num4 = l + this.parent.DwMargin;
						bool[] array2 = blstFont[y];
						int num5 = num4 / 8;
						byte b2 = 128;
						b2 = (byte)(b2 >> num4 % 8);
						if (array2[k])
						{
							this.FontBuffer[k * this.NumBytesY + num5] |= b2;
						}
						else
						{
							this.FontBuffer[k * this.NumBytesY + num5] &= (byte)(~b2);
						}
					}
				}
			}
		}

		/// <summary>
		/// Draws a 24-bit black-on-white preview, with 255 for clear pixels and 0 for set ones, and
		/// converts it to a WPF BitmapSource.
		/// </summary>
		public unsafe BitmapSource GetBitmapUnsafe()
		{
			Bitmap bitmap = null;
			int num = 3;
			byte b = 255;
			byte b2 = 0;
			if (this.FontType == FontData.FONTTYPE_NORMAL || this.FontType == FontData.FONTTYPE_CHINA)
			{
				int num2 = this.SizeX;
				if (this.parent.DxMargin < 0)
				{
					num2 += this.parent.DxMargin;
				}
				// The upright preview uses the trimmed width, so trimmed columns are not shown at
				// all.
				bitmap = new Bitmap(num2, this.SizeY);
				System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, num2, this.SizeY), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
				byte* ptr = (byte*)bitmapData.Scan0.ToPointer();
				int stride = bitmapData.Stride;
				// Clears every pixel to white before drawing. Each pixel takes three bytes, and
				// rows are addressed by Stride because GDI+ may pad rows past width * 3.
				for (int i = 0; i < bitmap.Width; i++)
				{
					int num3 = i * num;
					int num4 = num3 + 1;
					int num5 = num3 + 2;
					for (int j = 0; j < bitmap.Height; j++)
					{
						byte* ptr2 = ptr + j * stride;
						ptr2[num5] = ptr2[num3] = ptr2[num4] = b;
					}
				}
				for (int k = 0; k < this.SizeY; k++)
				{
					byte* ptr3 = ptr + k * stride;
					for (int l = 0; l < num2; l++)
					{
						int num6 = l * num;
						int num7 = num6 + 1;
						int num8 = num6 + 2;
						byte b3 = this.FontBuffer[k * this.NumBytesX + l / 8];
						byte b4 = 128;
						b4 = (byte)(b4 >> l % 8);
						if ((b3 & b4) != 0)
						{
							ptr3[num8] = ptr3[num6] = ptr3[num7] = b2;
						}
						else
						{
							ptr3[num8] = ptr3[num6] = ptr3[num7] = b;
						}
					}
				}
				bitmap.UnlockBits(bitmapData);
			}
			else if (this.FontType == FontData.FONTTYPE_ROT90CW)
			{
				int num9 = this.SizeY;
				if (this.parent.UpMargin < 0)
				{
					num9 += this.parent.UpMargin;
				}
				if (this.parent.DwMargin > 0)
				{
					num9 += this.parent.DwMargin;
				}
				// The rotated preview always spans SizeX by SizeY. Pixels whose bits are clipped
				// away keep the white fill from the loop below.
				bitmap = new Bitmap(this.SizeX, this.SizeY);
				System.Drawing.Imaging.BitmapData bitmapData2 = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, this.SizeX, this.SizeY), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
				byte* ptr4 = (byte*)bitmapData2.Scan0.ToPointer();
				int stride2 = bitmapData2.Stride;
				for (int m = 0; m < bitmap.Width; m++)
				{
					int num10 = m * num;
					int num11 = num10 + 1;
					int num12 = num10 + 2;
					for (int n = 0; n < bitmap.Height; n++)
					{
						byte* ptr5 = ptr4 + n * stride2;
						ptr5[num12] = ptr5[num10] = ptr5[num11] = b;
					}
				}
				for (int x = 0; x < this.SizeX; x++)
				{
					int num13 = x * num;
					int num14 = num13 + 1;
					int num15 = num13 + 2;
					for (int y = 0; y < num9; y++)
					{
						byte b5 = this.FontBuffer[x * this.NumBytesY + y / 8];
						byte b6 = 128;
						b6 = (byte)(b6 >> y % 8);
						// Uses the same bit-to-row mapping and clipping as GetFontMask, so the
						// preview matches the mask.
						int num16 = this.SizeY - 1 - y + this.parent.DwMargin;
						if (num16 < 0 || num16 > this.SizeY - 1)
						{
							continue;
						}
						byte* ptr6 = ptr4 + num16 * stride2;
						if ((b5 & b6) != 0)
						{
							ptr6[num15] = ptr6[num13] = ptr6[num14] = b2;
						}
						else
						{
							ptr6[num15] = ptr6[num13] = ptr6[num14] = b;
						}
					}
				}
				bitmap.UnlockBits(bitmapData2);
			}
			// GetHbitmap creates a GDI handle owned by the caller. The finally block frees it even
			// if the conversion throws.
			IntPtr hbitmap = bitmap.GetHbitmap();
			BitmapSource result = null;
			try
			{
				result = Imaging.CreateBitmapSourceFromHBitmap(hbitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
			}
			finally
			{
				DeleteObject(hbitmap);
				bitmap.Dispose();
			}
			return result;
		}

		/// <summary>
		/// Releases the GDI bitmap handle made by GetHbitmap.
		/// </summary>
		[DllImport("gdi32.dll")]
		private static extern bool DeleteObject(IntPtr hObject);
	}
}
