/*
 * Static helpers that move images between WPF BitmapSource and System.Drawing Bitmap, either
 * through GDI handles or a BMP-encoded memory stream. They edit Bitmaps through ref parameters and
 * reduce them to gray or black and white for printing. Most editors either rewrite pixels with
 * GetPixel/SetPixel or replace the caller's reference with a newly drawn copy, so other references
 * to the old object do not see the result. The grayscale path fills a byte[x, y] array through
 * ToBitmapGray and ToGrayscale. ToBlackWhite then thresholds that array into the byte buffer from
 * GetPixels and pushes it to a WPF Image. CopyToBpp goes straight to GDI, building a palettised
 * DIB section and blitting the source into it to get 1- or 8-bit bitmaps.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Imaging;
using TelveBex.Models.StatusItems;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;

namespace TelveBex
{
    /// <summary>
    /// The class declares no fields, so every method works only on its arguments and the methods
    /// can be called in any order.
    /// </summary>
    public static class GenericGraphicTools
    {
        /// <summary>
        /// Mirrors a GDI bitmap header followed by a 256-entry colour table and is passed by
        /// reference to CreateDIBSection. Fields are marshalled in declaration order, so reordering
        /// or retyping them changes the layout GDI reads. HeaderSize counts only the header fields
        /// (40 bytes), not the colour table.
        /// </summary>
        private struct BitmapInfoHeader
        {
            public uint HeaderSize;
            public int Width2;
            public int Height2;
            public short Planes;
            public short BitCount;
            public uint Compression;
            public uint ImageSize;
            public int XPixelsPerMeter;
            public int YPixelsPerMeter;
            public uint ColorsUsed;
            public uint ColorsImportant;

            /// <summary>
            /// Marshalled inline as 256 four-byte entries, so the colour table directly follows the
            /// header in memory; CopyToBpp fills either 2 or 256 of them.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public uint[] Colors;
        }

        #region helper pinvoke stuff
        /// <summary>
        /// Win32 entry points used to free GDI handles and to blit between memory device contexts
        /// in CopyToBpp and the HBITMAP conversions.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        private static extern bool DeleteObject(IntPtr hObject);

        [DllImport("user32.dll", EntryPoint = "GetDC")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("gdi32.dll", EntryPoint = "CreateCompatibleDC")]
        private static extern IntPtr CreateCompatibleDC(IntPtr hDC);

        [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll", EntryPoint = "DeleteDC")]
        private static extern int DeleteDC(IntPtr hDC);

        [DllImport("gdi32.dll", EntryPoint = "SelectObject")]
        private static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

        [DllImport("gdi32.dll", EntryPoint = "BitBlt")]
        private static extern int BitBlt(IntPtr hDestDC, int x, int y, int nWidth, int nHeight, IntPtr hSrcDC, int xSrc, int ySrc, int dwRop);

        [DllImport("gdi32.dll", EntryPoint = "CreateDIBSection")]
        private static extern IntPtr CreateDIBSection([In] IntPtr hdc, [In] ref BitmapInfoHeader pbmi, [In] uint pila, [Out] out IntPtr ppvBits, [In] IntPtr hSection, [In] uint dwOffset);
        #endregion

        /// <summary>
        /// Raw pixel bytes with their dimensions. When built by GetPixels the buffer is Bgra32,
        /// four bytes per pixel, with rows packed and no padding (stride = Width * 4), which is the
        /// layout ToBlackWhite indexes into.
        /// </summary>
        public struct ImageBytes
        {
            public byte[] PixelBuffer;
            public int Width;
            public int Height;
        }

        public enum ColorFilterTypes
        {
            Red = 0,
            Green = 1,
            Blue = 2
        }

        /// <summary>
        /// Copies a WPF bitmap's pixels into a new byte array in Bgra32 order. Other formats are
        /// converted first, so callers can always assume four bytes per pixel.
        /// </summary>
        public static ImageBytes GetPixels(BitmapSource source)
        {
            ImageBytes imageBytes = default(ImageBytes);
            if (source.Format != System.Windows.Media.PixelFormats.Bgra32)
            {
                source = new FormatConvertedBitmap(source, System.Windows.Media.PixelFormats.Bgra32, null, 0);
            }
            int pixelWidth = source.PixelWidth;
            int pixelHeight = source.PixelHeight;
            // Bytes per pixel, rounded up from bits; after the conversion this is 4, so a 10x2
            // image gives a stride of 40 and an 80-byte buffer.
            int num = (source.Format.BitsPerPixel + 7) / 8;
            int num2 = pixelWidth * num;
            int num3 = num2 * source.PixelHeight;
            byte[] array = new byte[num3];
            // A failed copy is swallowed, so the caller then receives a zero-filled buffer of the
            // right size rather than an exception.
            try
            {
                source.CopyPixels(array, num2, 0);
            }
            catch (Exception)
            {
            }
            imageBytes.PixelBuffer = array;
            imageBytes.Width = pixelWidth;
            imageBytes.Height = pixelHeight;
            return imageBytes;
        }

        /// <summary>
        /// Extension that renders an Icon to a WPF ImageSource through a temporary GDI HBITMAP. The
        /// handle is deleted once CreateBitmapSourceFromHBitmap has returned, and a failed delete
        /// raises a Win32Exception carrying the last error.
        /// </summary>
        public static System.Windows.Media.ImageSource ToImageSource(this Icon icon)
        {
            System.Windows.Media.ImageSource result;
            Bitmap bitmap = icon.ToBitmap();
            IntPtr hbitmap = bitmap.GetHbitmap();
            bitmap.Dispose();
            result = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hbitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            if (!DeleteObject(hbitmap))
            {
                throw new Win32Exception();
            }
            return result;
        }

        /// <summary>
        /// Packs three values into one uint entry of the DIB colour table; each input is masked to
        /// its low 8 bits first, so 256 becomes 0.
        /// </summary>
        private static uint MAKERGB(int r, int g, int b)
        {
            return (uint)(((b & 255) | ((r & 255) << 8)) | ((g & 255) << 16));
        }

        /// <summary>
        /// Keeps one channel and zeroes the other two, working pixel by pixel on the caller's
        /// bitmap. Subtracting 255 from a byte always gives a value of at most 0, which the clamp
        /// turns into 0, so for Red (200, 90, 30) becomes (200, 0, 0). Color.FromArgb(r, g, b)
        /// makes every written pixel opaque.
        /// </summary>
        public static void SetColorFilter(ref Bitmap currentBitmap, ColorFilterTypes colorFilterType)
        {
            Color pixel;
            int width = currentBitmap.Width;
            int height = currentBitmap.Height;
            int num4 = 0;
            int num5 = 0;
            int num6 = 0;
            if (colorFilterType == ColorFilterTypes.Red)
            {
                for (int i = 0; i < width; i++)
                {
                    for (int j = 0; j < height; j++)
                    {
                        pixel = currentBitmap.GetPixel(i, j);
                        num4 = pixel.R;
                        num5 = pixel.G - 255;
                        num6 = pixel.B - 255;
                        num4 = Math.Max(num4, 0);
                        num4 = Math.Min(255, num4);
                        num5 = Math.Max(num5, 0);
                        num5 = Math.Min(255, num5);
                        num6 = Math.Max(num6, 0);
                        num6 = Math.Min(255, num6);
                        currentBitmap.SetPixel(i, j, Color.FromArgb((byte)num4, (byte)num5, (byte)num6));
                    }
                }
            }
            else if (colorFilterType == ColorFilterTypes.Green)
            {
                for (int i = 0; i < width; i++)
                {
                    for (int j = 0; j < height; j++)
                    {
                        pixel = currentBitmap.GetPixel(i, j);
                        num4 = pixel.R - 255;
                        // The kept channel comes straight from a byte, so it needs no clamping;
                        // the same holds for the Blue branch below.
                        num5 = pixel.G;
                        num6 = pixel.B - 255;
                        num4 = Math.Min(255, Math.Max(num4, 0));
                        num6 = Math.Max(num6, 0);
                        num6 = Math.Min(255, num6);
                        currentBitmap.SetPixel(i, j, Color.FromArgb((byte)num4, (byte)num5, (byte)num6));
                    }
                }
            }
            else if (colorFilterType == ColorFilterTypes.Blue)
            {
                for (int i = 0; i < width; i++)
                {
                    for (int j = 0; j < height; j++)
                    {
                        pixel = currentBitmap.GetPixel(i, j);
                        num4 = pixel.R - 255;
                        num5 = pixel.G - 255;
                        num6 = pixel.B;
                        num4 = Math.Min(255, Math.Max(num4, 0));
                        num5 = Math.Max(num5, 0);
                        num5 = Math.Min(255, num5);
                        currentBitmap.SetPixel(i, j, Color.FromArgb((byte)num4, (byte)num5, (byte)num6));
                    }
                }
            }
        }

        /// <summary>
        /// Builds a 256-entry lookup table that maps each channel value i to 255 *
        /// (i/255)^(1/exponent), rounded by adding 0.5 and capped at 255. With exponent 2, i = 64
        /// gives 255 * 0.501 + 0.5 = 128.3, stored as 128. Exponent 1 leaves every value unchanged,
        /// and values above 1 lift the mid-tones.
        /// </summary>
        private static byte[] SetGammaCorrection(double exponent)
        {
            byte[] array = new byte[256];
            for (int i = 0; i < 256; i++)
            {
                array[i] = (byte)Math.Min(255, (int)(255.0 * Math.Pow((double)i / 255.0, 1.0 / exponent) + 0.5));
            }
            return array;
        }

        /// <summary>
        /// Applies a separate gamma table to each channel, so each pixel costs three array lookups
        /// instead of three Pow calls. For any positive exponent, 0 stays 0 and 255 stays 255.
        /// Written pixels are opaque.
        /// </summary>
        public static void SetGamma(ref Bitmap currentBitmap, double red, double green, double blue)
        {
            byte[] array = SetGammaCorrection(red);
            byte[] array2 = SetGammaCorrection(green);
            byte[] array3 = SetGammaCorrection(blue);
            int width = currentBitmap.Width;
            int height = currentBitmap.Height;
            int num5 = 0;
            int num6 = 0;
            while (num5 < width)
            {
                num6 = 0;
                while (num6 < height)
                {
                    Color pixel = currentBitmap.GetPixel(num5, num6);
                    int index = pixel.R;
                    int index2 = pixel.G;
                    int index3 = pixel.B;
                    currentBitmap.SetPixel(num5, num6, Color.FromArgb((int)array[index], (int)array2[index2], (int)array3[index3]));
                    num6++;
                }
                num5++;
            }
        }

        /// <summary>
        /// Adds the same offset to R, G and B of every pixel. The offset is first limited to
        /// -255..255 and each result is kept within byte range, so +40 turns (230, 100, 10) into
        /// (255, 140, 50).
        /// </summary>
        public static void SetBrightness(ref Bitmap currentBitmap, int brightness)
        {
            Color pixel;
            int width = currentBitmap.Width;
            int height = currentBitmap.Height;
            int num4 = 0;
            int num5 = 0;
            if (brightness < -255)
            {
                brightness = -255;
            }
            if (brightness > 255)
            {
                brightness = 255;
            }
            while (num4 < width)
            {
                num5 = 0;
                while (num5 < height)
                {
                    pixel = currentBitmap.GetPixel(num4, num5);
                    int num6 = pixel.R + brightness;
                    int num7 = pixel.G + brightness;
                    int num8 = pixel.B + brightness;
                    if (num6 < 0)
                    {
                        num6 = 0;
                    }
                    if (num6 > 255)
                    {
                        num6 = 255;
                    }
                    if (num7 < 0)
                    {
                        num7 = 0;
                    }
                    if (num7 > 255)
                    {
                        num7 = 255;
                    }
                    if (num8 < 0)
                    {
                        num8 = 0;
                    }
                    if (num8 > 255)
                    {
                        num8 = 255;
                    }
                    currentBitmap.SetPixel(num4, num5, Color.FromArgb((byte)num6, (byte)num7, (byte)num8));
                    num5++;
                }
                num4++;
            }
        }

        /// <summary>
        /// Stretches each channel away from mid-gray. Contrast is limited to -100..100 and mapped
        /// to the factor ((100 + c) / 100)^2. A value of 0 keeps the image, 50 gives a factor of
        /// 2.25, and -100 gives 0, so every channel becomes 127 after the cast.
        /// </summary>
        public static void SetContrast(ref Bitmap currentBitmap, double contrast)
        {
            Color pixel;
            int width = currentBitmap.Width;
            int height = currentBitmap.Height;
            int num4 = 0;
            int num5 = 0;
            if (contrast < -100.0)
            {
                contrast = -100.0;
            }
            if (contrast > 100.0)
            {
                contrast = 100.0;
            }
            contrast = (100.0 + contrast) / 100.0;
            contrast *= contrast;
            while (num4 < width)
            {
                num5 = 0;
                while (num5 < height)
                {
                    // Each channel is normalised to 0..1, centred on 0.5, scaled, shifted back and
                    // clamped. With a factor of 2.25, R = 100 gives (0.392 - 0.5) * 2.25 + 0.5 =
                    // 0.257, which is 65 after truncation. R = 200 overshoots to about 290 and is
                    // clamped to 255.
                    pixel = currentBitmap.GetPixel(num4, num5);
                    double num6 = (double)pixel.R / 255.0;
                    num6 -= 0.5;
                    num6 *= contrast;
                    num6 += 0.5;
                    num6 *= 255.0;
                    if (num6 < 0.0)
                    {
                        num6 = 0.0;
                    }
                    if (num6 > 255.0)
                    {
                        num6 = 255.0;
                    }
                    double num7 = (double)pixel.G / 255.0;
                    num7 -= 0.5;
                    num7 *= contrast;
                    num7 += 0.5;
                    num7 *= 255.0;
                    if (num7 < 0.0)
                    {
                        num7 = 0.0;
                    }
                    if (num7 > 255.0)
                    {
                        num7 = 255.0;
                    }
                    double num8 = (double)pixel.B / 255.0;
                    num8 -= 0.5;
                    num8 *= contrast;
                    num8 += 0.5;
                    num8 *= 255.0;
                    if (num8 < 0.0)
                    {
                        num8 = 0.0;
                    }
                    if (num8 > 255.0)
                    {
                        num8 = 255.0;
                    }
                    currentBitmap.SetPixel(num4, num5, Color.FromArgb((byte)num6, (byte)num7, (byte)num8));
                    num5++;
                }
                num4++;
            }
        }

        /// <summary>
        /// High-quality GDI+ resize: the whole source is drawn into a new newWidth x newHeight
        /// bitmap with bicubic interpolation, keeping the source DPI. A clone of that bitmap then
        /// replaces the caller's reference.
        /// </summary>
        public static void ResizeMode2(ref Bitmap currentBitmap, int newWidth, int newHeight)
        {
            PixelFormat oldPixelFormat = currentBitmap.PixelFormat;
            // Graphics.FromImage cannot draw into an indexed format, so a 1-bit source gets a
            // 24-bit target instead.
            if (oldPixelFormat == PixelFormat.Format1bppIndexed)
            {
                oldPixelFormat = PixelFormat.Format24bppRgb;
            }
            Rectangle rectangle = new Rectangle(0, 0, newWidth, newHeight);
            Bitmap bitmap = new Bitmap(newWidth, newHeight, oldPixelFormat);
            bitmap.SetResolution(currentBitmap.HorizontalResolution, currentBitmap.VerticalResolution);
            Graphics graphics = Graphics.FromImage(bitmap);
            try
            {
                // SourceCopy writes pixels as they are, without blending them with the target's
                // initial contents.
                graphics.CompositingMode = CompositingMode.SourceCopy;
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                ImageAttributes imageAttributes = new ImageAttributes();
                try
                {
                    // Mirroring the image beyond its edges gives the bicubic filter real pixels to
                    // sample at the borders, instead of blending in empty space there.
                    imageAttributes.SetWrapMode(WrapMode.TileFlipXY);
                    graphics.DrawImage(currentBitmap, rectangle, 0, 0, currentBitmap.Width, currentBitmap.Height, GraphicsUnit.Pixel, imageAttributes);
                }
                finally
                {
                    if (imageAttributes != null)
                    {
                        imageAttributes.Dispose();
                    }
                }
            }
            finally
            {
                if (graphics != null)
                {
                    graphics.Dispose();
                }
            }
            currentBitmap = (Bitmap)bitmap.Clone();
            bitmap.Dispose();
        }

        /// <summary>
        /// Bilinear resize done by hand with GetPixel/SetPixel; a zero width or height leaves the
        /// caller's bitmap untouched. Each target pixel maps back to source position (i * sx, j *
        /// sy) and blends the four source pixels around it.
        /// </summary>
        public static void Resize(ref Bitmap currentBitmap, int newWidth, int newHeight)
        {
            if (newWidth != 0)
            {
                if (newHeight != 0)
                {
                    PixelFormat pixelFormat = currentBitmap.PixelFormat;
                    // SetPixel also rejects indexed formats, so a 1-bit source is resized into
                    // 24-bit RGB.
                    if (pixelFormat == PixelFormat.Format1bppIndexed)
                    {
                        pixelFormat = PixelFormat.Format24bppRgb;
                    }
                    Bitmap bitmap = new Bitmap(newWidth, newHeight, pixelFormat);
                    // Source pixels per target pixel; shrinking 100 columns to 40 gives 2.5.
                    double num = (double)currentBitmap.Width / (double)newWidth;
                    double num2 = (double)currentBitmap.Height / (double)newHeight;
                    for (int i = 0; i < bitmap.Width; i++)
                    {
                        int num3 = (int)Math.Floor((double)i * num);
                        // Right-hand neighbour. At the last source column the same column is
                        // reused so the read stays in range, and y below does the same for rows.
                        int x = (num3 + 1 < currentBitmap.Width) ? (num3 + 1) : num3;
                        for (int j = 0; j < bitmap.Height; j++)
                        {
                            int num4 = (int)Math.Floor((double)j * num2);
                            int y = (num4 + 1 < currentBitmap.Height) ? (num4 + 1) : num4;
                            // The fractional parts act as blend weights. In the 2.5 example,
                            // target column 3 maps to 7.5, so columns 7 and 8 each contribute
                            // half.
                            double num5 = (double)i * num - (double)num3;
                            double num6 = (double)j * num2 - (double)num4;
                            double num7 = 1.0 - num5;
                            double num8 = 1.0 - num6;
                            Color pixel = currentBitmap.GetPixel(num3, num4);
                            Color pixel2 = currentBitmap.GetPixel(x, num4);
                            Color pixel3 = currentBitmap.GetPixel(num3, y);
                            Color pixel4 = currentBitmap.GetPixel(x, y);
                            // The code first blends horizontally along the upper and lower source
                            // rows, then blends those two results vertically, truncating to a byte
                            // at each step. The written pixel is always fully opaque.
                            byte b = (byte)(num7 * (double)pixel.R + num5 * (double)pixel2.R);
                            byte b2 = (byte)(num7 * (double)pixel.G + num5 * (double)pixel2.G);
                            byte b3 = (byte)(num7 * (double)pixel.B + num5 * (double)pixel2.B);
                            byte b4 = (byte)(num7 * (double)pixel3.R + num5 * (double)pixel4.R);
                            byte b5 = (byte)(num7 * (double)pixel3.G + num5 * (double)pixel4.G);
                            byte b6 = (byte)(num7 * (double)pixel3.B + num5 * (double)pixel4.B);
                            byte b7 = (byte)(num8 * (double)b + num6 * (double)b4);
                            byte b8 = (byte)(num8 * (double)b2 + num6 * (double)b5);
                            byte b9 = (byte)(num8 * (double)b3 + num6 * (double)b6);
                            bitmap.SetPixel(i, j, Color.FromArgb(byte.MaxValue, (int)b7, (int)b8, (int)b9));
                        }
                    }
                    currentBitmap = (Bitmap)bitmap.Clone();
                    bitmap.Dispose();
                    return;
                }
            }
        }

        /// <summary>
        /// Inverts colours with a GDI+ colour matrix. The -1 diagonal scales R, G and B by -1 and
        /// the last row adds 1, so each channel c (as 0..1) becomes 1 - c, for example 200 becomes
        /// 55. Alpha keeps its own value.
        /// </summary>
        public static void SetInvert(ref Bitmap currentBitmap)
        {
            ColorMatrix colorMatrix = default(ColorMatrix);
            Bitmap image = new Bitmap(currentBitmap.Width, currentBitmap.Height);
            Graphics graphics = Graphics.FromImage(image);
            float[][] array = new float[5][];
            array[0] = new float[]
            {
                -1f,
                0f,
                0f,
                0f,
                0f
            };
            array[1] = new float[]
            {
                0f,
                -1f,
                0f,
                0f,
                0f
            };
            array[2] = new float[]
            {
                0f,
                0f,
                -1f,
                0f,
                0f
            };
            array[3] = new float[]
            {
                0f,
                0f,
                0f,
                1f,
                0f
            };
            array[4] = new float[]
            {
                1f,
                1f,
                1f,
                0f,
                1f
            };
            colorMatrix = new ColorMatrix(array);
            ImageAttributes imageAttributes = new ImageAttributes();
            imageAttributes.SetColorMatrix(colorMatrix);
            graphics.DrawImage(currentBitmap, new Rectangle(0, 0, currentBitmap.Width, currentBitmap.Height), 0, 0, currentBitmap.Width, currentBitmap.Height, GraphicsUnit.Pixel, imageAttributes);
            graphics.Dispose();
            imageAttributes.Dispose();
            // The result is a new Bitmap built from the drawn image, and it replaces the caller's
            // reference.
            currentBitmap = new Bitmap(image);
            image.Dispose();
        }

        /// <summary>
        /// Copies the rectangle at (xPosition, yPosition) into a new bitmap of the requested size
        /// and pixel format, then disposes the caller's bitmap and replaces the reference.
        /// </summary>
        public static void Crop(ref Bitmap currentBitmap, int xPosition, int yPosition, int width, int height, PixelFormat pf)
        {
            // Allocated at the requested size before width and height are clipped, so the output
            // always has the requested dimensions.
            Bitmap bitmap = new Bitmap(width, height, pf);
            // Clips the copied area to the source. With a 100-pixel-wide source, xPosition 80 and
            // width 50, only 20 columns are copied and the other 30 stay white from the fill
            // below.
            if (xPosition + width > currentBitmap.Width)
            {
                width = currentBitmap.Width - xPosition;
            }
            if (yPosition + height > currentBitmap.Height)
            {
                height = currentBitmap.Height - yPosition;
            }
            Graphics graphics = Graphics.FromImage(bitmap);
            try
            {
                // The white background fills any part of the target that no source pixel covers.
                SolidBrush solidBrush = new SolidBrush(Color.FromArgb(255, 255, 255));
                graphics.FillRectangle(solidBrush, 0, 0, bitmap.Width, bitmap.Height);
                graphics.DrawImage(currentBitmap, new Rectangle(0, 0, width, height), xPosition, yPosition, width, height, GraphicsUnit.Pixel);
                solidBrush.Dispose();
            }
            finally
            {
                if (graphics != null)
                {
                    graphics.Dispose();
                }
            }
            // The caller's old bitmap is disposed, so other references to it must not be used
            // afterwards; a clone replaces it and the working bitmap is freed.
            currentBitmap.Dispose();
            currentBitmap = (Bitmap)bitmap.Clone();
            bitmap.Dispose();
        }

        /// <summary>
        /// Rotates or flips the bitmap in place; the reference itself is not replaced.
        /// </summary>
        public static void RotateFlip(ref Bitmap currentBitmap, RotateFlipType rotateFlipType)
        {
            currentBitmap.RotateFlip(rotateFlipType);
        }

        /// <summary>
        /// Redraws the bitmap into a new 24-bit RGB bitmap of the same size, disposes the original
        /// and replaces the caller's reference with a clone of the result.
        /// </summary>
        public static void ToFormat24bppRgb(ref Bitmap currentBitmap)
        {
            Bitmap bitmap = new Bitmap(currentBitmap.Width, currentBitmap.Height, PixelFormat.Format24bppRgb);
            Graphics graphics = Graphics.FromImage(bitmap);
            try
            {
                Rectangle rectangle = new Rectangle(0, 0, currentBitmap.Width, currentBitmap.Height);
                graphics.DrawImage(currentBitmap, rectangle);
            }
            finally
            {
                if (graphics != null)
                {
                    graphics.Dispose();
                }
            }
            currentBitmap.Dispose();
            currentBitmap = (Bitmap)bitmap.Clone();
            bitmap.Dispose();
        }

        /// <summary>
        /// Converts the bitmap to gray in place through LockBits and records each gray level in
        /// bOut[x, y]. Each pixel's first three bytes are read as B, G, R and replaced with 0.299 R
        /// + 0.587 G + 0.114 B; R=200, G=100, B=50 gives 59.8 + 58.7 + 5.7 = 124. Any fourth byte
        /// is stepped over unchanged. bOut must be at least Width by Height.
        /// </summary>
        public static void ToGrayscale(ref Bitmap processedBitmap, ref byte[,] bOut)
        {
            BitmapData bitmapData = processedBitmap.LockBits(new Rectangle(0, 0, processedBitmap.Width, processedBitmap.Height), ImageLockMode.ReadWrite, processedBitmap.PixelFormat);
            int num = Image.GetPixelFormatSize(processedBitmap.PixelFormat) / 8;
            // Stride can exceed width times bytes per pixel because rows are padded, so the buffer
            // holds whole padded rows and each row starts at i * Stride.
            int num2 = bitmapData.Stride * processedBitmap.Height;
            byte[] array = new byte[num2];
            IntPtr intPtr = bitmapData.Scan0;
            Marshal.Copy(intPtr, array, 0, array.Length);
            int num3 = bitmapData.Height;
            // Only the pixel bytes of a row are visited; the padding after them is copied back
            // unchanged.
            int num4 = bitmapData.Width * num;
            for (int i = 0; i < num3; i++)
            {
                int num5 = i * bitmapData.Stride;
                int column = 0;
                int num6 = 0;
                while (num6 < num4)
                {
                    byte b = array[num5 + num6];
                    byte b2 = array[num5 + num6 + 1];
                    byte b3 = array[num5 + num6 + 2];
                    byte b4 = (byte)(0.299 * (double)b3 + 0.587 * (double)b2 + 0.114 * (double)b);
                    array[num5 + num6] = b4;
                    array[num5 + num6 + 1] = b4;
                    array[num5 + num6 + 2] = b4;
                    bOut[column++, i] = b4;
                    num6 += num;
                }
            }
            // The modified bytes are written back before UnlockBits releases the locked memory.
            Marshal.Copy(array, 0, intPtr, array.Length);
            processedBitmap.UnlockBits(bitmapData);
        }

        /// <summary>
        /// Makes a 1- or 8-bit palettised copy of a bitmap through GDI; any other depth throws
        /// ArgumentException. A DIB section is created with the palette below, and the source
        /// HBITMAP and the DIB are each selected into their own memory DC. BitBlt then copies the
        /// image across, so GDI maps every colour onto the palette.
        /// </summary>
        public static Bitmap CopyToBpp(Bitmap b, int bpp)
        {
            if (bpp != 1)
            {
                if (bpp != 8)
                {
                    throw new ArgumentException(SetDateTimeTag.DecodeNameString(3, 782121951, null, typeof(StatusInfoGenData)), ConsoleManager.DecodeTextWide(689603437, 5, 11L));
                }
            }
            int num = b.Width;
            int height = b.Height;
            IntPtr sourceHandle = b.GetHbitmap();
            BitmapInfoHeader bitmapInfoHeader = default(BitmapInfoHeader);
            bitmapInfoHeader.HeaderSize = 40u;
            bitmapInfoHeader.Width2 = num;
            bitmapInfoHeader.Height2 = height;
            bitmapInfoHeader.Planes = 1;
            bitmapInfoHeader.BitCount = (short)bpp;
            bitmapInfoHeader.Compression = 0u;
            // Rounds the width up to a multiple of 8 and divides the total by 8; width 10 and
            // height 4 give 16 * 4 / 8 = 8.
            bitmapInfoHeader.ImageSize = (uint)((num + 7 & -8) * height / 8);
            bitmapInfoHeader.XPixelsPerMeter = 1000000;
            bitmapInfoHeader.YPixelsPerMeter = 1000000;
            // The palette has 2 entries for 1 bpp and 256 for 8 bpp.
            uint num2 = (uint)(1 << bpp);
            bitmapInfoHeader.ColorsUsed = num2;
            bitmapInfoHeader.ColorsImportant = num2;
            bitmapInfoHeader.Colors = new uint[256];
            if (bpp == 1)
            {
                // Two entries for the 1-bit palette; the 8-bit branch instead fills a 256-step
                // ramp with equal components.
                bitmapInfoHeader.Colors[0] = MAKERGB(0, 0, 0);
                bitmapInfoHeader.Colors[1] = MAKERGB(255, 255, 255);
            }
            else
            {
                int num3 = 0;
                while ((uint)num3 < num2)
                {
                    bitmapInfoHeader.Colors[num3] = MAKERGB(num3, num3, num3);
                    num3++;
                }
            }
            IntPtr bits;
            // Returns the bitmap handle plus a pointer to its pixel memory. The pointer is not
            // used, because BitBlt fills the bits.
            IntPtr hbitmap = CreateDIBSection(IntPtr.Zero, ref bitmapInfoHeader, 0u, out bits, IntPtr.Zero, 0u);
            IntPtr intPtr = GetDC(IntPtr.Zero);
            IntPtr intPtr3 = CreateCompatibleDC(intPtr);
            SelectObject(intPtr3, sourceHandle);
            IntPtr intPtr2 = CreateCompatibleDC(intPtr);
            SelectObject(intPtr2, hbitmap);
            // Copies the full source into the DIB; the last argument is the raster operation code.
            BitBlt(intPtr2, 0, 0, num, height, intPtr3, 0, 0, 13369376);
            // The managed bitmap is created here, while the DIB still exists, before the GDI
            // objects are deleted below.
            Bitmap result = Image.FromHbitmap(hbitmap);
            // Every handle acquired above is released: both memory DCs, the screen DC from GetDC,
            // and both bitmaps.
            DeleteDC(intPtr3);
            DeleteDC(intPtr2);
            ReleaseDC(IntPtr.Zero, intPtr);
            DeleteObject(sourceHandle);
            DeleteObject(hbitmap);
            return result;
        }

        /// <summary>
        /// Floyd-Steinberg dithering with GetPixel/SetPixel. Each pixel's luma plus its carried
        /// error is clamped to 0..255 and set white above 127, black otherwise. The quantisation
        /// error goes 7/16 to the right, 3/16 below-left, 5/16 below and 1/16 below-right.
        /// </summary>
        public static void ToBlackWhiteWithFloydSteimberg(ref Bitmap currentBitmap)
        {
            int num = 127;
            Color white = Color.FromArgb(255, 255, 255);
            Color black = Color.FromArgb(0, 0, 0);
            Color color = white;
            int width = currentBitmap.Width;
            int height = currentBitmap.Height;
            // Two error rows: array holds the error for the current row, and array2 collects error
            // for the next one.
            int[] array = new int[width];
            int[] array2 = new int[width];
            int i = 0;
            while (i < width)
            {
                array[i] = 0;
                array2[i] = 0;
                i++;
            }
            for (int j = 0; j < height; j++)
            {
                // At the start of each row the next-row errors become the current ones and the
                // next-row buffer is cleared.
                for (int k = 0; k < width; k++)
                {
                    array[k] = array2[k];
                    array2[k] = 0;
                }
                for (int k = 0; k < width; k++)
                {
                    Color pixel = currentBitmap.GetPixel(k, j);
                    byte b = (byte)(0.299 * (double)pixel.R + 0.587 * (double)pixel.G + 0.114 * (double)pixel.B);
                    double num2;
                    // Clamps luma plus incoming error; luma 120 with +20 carried gives 140, which
                    // is above 127 and becomes white.
                    if ((int)b + array[k] >= 255)
                    {
                        num2 = 255.0;
                    }
                    else if ((int)b + array[k] < 0)
                    {
                        num2 = 0.0;
                    }
                    else
                    {
                        num2 = (double)((int)b + array[k]);
                    }
                    // White leaves value - 255 as the error, so 140 becomes -115 and pushes
                    // neighbours toward black; black keeps the value itself as the error.
                    if (num2 > (double)num)
                    {
                        color = white;
                        num2 -= 255.0;
                    }
                    else
                    {
                        color = black;
                    }
                    currentBitmap.SetPixel(k, j, color);
                    if (k < width - 1)
                    {
                        // The casts truncate toward zero, so -115 * 0.4375 = -50.3 adds -50 to the
                        // right neighbour.
                        array[k + 1] += (int)(num2 * 0.4375);
                    }
                    if (j < height - 1)
                    {
                        array2[k] += (int)(num2 * 0.3125);
                        if (k < width - 1)
                        {
                            array2[k + 1] += (int)(num2 * 0.0625);
                        }
                        if (k > 0)
                        {
                            array2[k - 1] += (int)(num2 * 0.1875);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same dithering as ToBlackWhiteWithFloydSteimberg, but on locked bits through a pointer,
        /// which avoids a GetPixel/SetPixel call per pixel. LockBits requests 24-bit RGB, so each
        /// pixel is three bytes B, G, R, and all three are written as 0 or 255.
        /// </summary>
        public unsafe static void ToBlackWhiteWithFloydSteimbergUnsafe(ref Bitmap currentBitmap)
        {
            int num = 127;
            byte b = 255;
            byte b2 = 0;
            int[] array = new int[currentBitmap.Width];
            int[] array2 = new int[currentBitmap.Width];
            int num2 = currentBitmap.Width;
            int num3 = currentBitmap.Height;
            for (int i = 0; i < num2; i++)
            {
                array[i] = 0;
                array2[i] = 0;
            }
            BitmapData bitmapData = currentBitmap.LockBits(new Rectangle(0, 0, num2, num3), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            int num4 = 3;
            IntPtr intPtr = bitmapData.Scan0;
            byte* intPtr2 = (byte*)intPtr.ToPointer();
            int num5 = bitmapData.Stride;
            for (int j = 0; j < num3; j++)
            {
                for (int k = 0; k < num2; k++)
                {
                    array[k] = array2[k];
                    array2[k] = 0;
                }
                // Rows start Stride bytes apart, which accounts for any padding at the end of each
                // row.
                byte* row = intPtr2 + j * num5;
                for (int k = 0; k < num2; k++)
                {
                    int num7 = k * num4;
                    int num8 = num7 + 1;
                    int num9 = num7 + 2;
                    byte b3 = row[num7];
                    byte b4 = row[num8];
                    byte b5 = row[num9];
                    byte b6 = (byte)(0.299 * (double)b5 + 0.587 * (double)b4 + 0.114 * (double)b3);
                    double num10;
                    if ((int)b6 + array[k] >= 255)
                    {
                        num10 = 255.0;
                    }
                    else if ((int)b6 + array[k] < 0)
                    {
                        num10 = 0.0;
                    }
                    else
                    {
                        num10 = (double)((int)b6 + array[k]);
                    }
                    double error;
                    if (num10 > (double)num)
                    {
                        // A clamped 255 leaves no error, while any value from 128 to 254 carries a
                        // negative error toward the neighbours.
                        error = (num10 < 255.0) ? (num10 - 255.0) : 0.0;
                        row[num8] = b;
                        row[num7] = b;
                        row[num9] = b;
                    }
                    else
                    {
                        error = num10;
                        row[num8] = b2;
                        row[num7] = b2;
                        row[num9] = b2;
                    }
                    if (k < num2 - 1)
                    {
                        array[k + 1] += (int)(error * 0.4375);
                    }
                    if (j < num3 - 1)
                    {
                        array2[k] += (int)(error * 0.3125);
                        if (k < num2 - 1)
                        {
                            array2[k + 1] += (int)(error * 0.0625);
                        }
                        if (k > 0)
                        {
                            array2[k - 1] += (int)(error * 0.1875);
                        }
                    }
                }
            }
            // UnlockBits commits the changed bytes to the bitmap.
            currentBitmap.UnlockBits(bitmapData);
        }

        /// <summary>
        /// Thresholds the gray array into the Bgra32 buffer from GetPixels and shows the result in
        /// the WPF Image. A pixel turns white only when its gray level is strictly above
        /// iThreshold, so with a threshold of 127 a gray of 127 turns black and 128 turns white.
        /// </summary>
        public static void ToBlackWhite(ref System.Windows.Controls.Image srcImage, byte[,] currentImageGray, ImageBytes currentImagePixels, int iThreshold)
        {
            BitmapSource bitmapSource = (BitmapSource)srcImage.Source;
            int pixelWidth = bitmapSource.PixelWidth;
            int pixelHeight = bitmapSource.PixelHeight;
            int bytesPerPixel = (System.Windows.Media.PixelFormats.Bgra32.BitsPerPixel + 7) / 8;
            int num3 = bitmapSource.PixelWidth * bytesPerPixel;
            WriteableBitmap writeableBitmap = new WriteableBitmap(bitmapSource.PixelWidth, bitmapSource.PixelHeight, bitmapSource.DpiX, bitmapSource.DpiY, System.Windows.Media.PixelFormats.Bgra32, null);
            for (int i = 0; i < pixelHeight; i++)
            {
                // The row offset assumes packed rows with no padding, matching the buffer
                // GetPixels fills; the same width * bytesPerPixel is passed to WritePixels as the
                // stride.
                int num4 = bytesPerPixel * bitmapSource.PixelWidth * i;
                for (int j = 0; j < pixelWidth; j++)
                {
                    int num5 = bytesPerPixel * j;
                    byte b;
                    if (currentImageGray[j, i] > iThreshold)
                    {
                        b = byte.MaxValue;
                    }
                    else
                    {
                        b = 0;
                    }
                    // Only the three colour bytes are set, and the fourth keeps its value.
                    // ImageBytes is a struct, but PixelBuffer is an array reference, so these
                    // writes also change the caller's buffer.
                    currentImagePixels.PixelBuffer[num4 + num5] = b;
                    currentImagePixels.PixelBuffer[num4 + num5 + 1] = b;
                    currentImagePixels.PixelBuffer[num4 + num5 + 2] = b;
                }
            }
            writeableBitmap.WritePixels(new Int32Rect(0, 0, bitmapSource.PixelWidth, bitmapSource.PixelHeight), currentImagePixels.PixelBuffer, num3, 0);
            // Replacing Source with a new WriteableBitmap leaves the original BitmapSource
            // unchanged.
            srcImage.Source = writeableBitmap;
        }

        /// <summary>
        /// Returns the gray levels indexed [x, y]. The input is cloned first because ToGrayscale
        /// also rewrites the pixels it reads, and the clone keeps the caller's bitmap in colour.
        /// </summary>
        public static byte[,] ToBitmapGray(Bitmap currentBitmap)
        {
            byte[,] result = new byte[currentBitmap.Width, currentBitmap.Height];
            Bitmap currentBitmap2 = (Bitmap)currentBitmap.Clone();
            ToGrayscale(ref currentBitmap2, ref result);
            currentBitmap2.Dispose();
            return result;
        }

        /// <summary>
        /// Converts a GDI+ bitmap to a WPF source through a temporary HBITMAP, which is deleted
        /// once CreateBitmapSourceFromHBitmap returns. Unlike ToImageSource, the result of the
        /// delete is not checked.
        /// </summary>
        public static BitmapSource ToBitmapSource(Bitmap bmp)
        {
            IntPtr hbitmap = bmp.GetHbitmap();
            BitmapSource result = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hbitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(hbitmap);
            return result;
        }

        /// <summary>
        /// Converts a WPF source to a GDI+ Bitmap by encoding it as BMP into a memory stream and
        /// constructing the Bitmap from a copy of that stream's bytes, which stays open for the
        /// Bitmap's lifetime. The encoding stream is disposed before the method returns.
        /// </summary>
        public static Bitmap BitmapFromSource(BitmapSource bitmapsource)
        {
            Bitmap result;
            BitmapEncoder encoder = default(BitmapEncoder);
            MemoryStream memoryStream = new MemoryStream();
            try
            {
                encoder = new BmpBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmapsource));
                encoder.Save(memoryStream);
                result = new Bitmap(new MemoryStream(memoryStream.ToArray()));
            }
            finally
            {
                if (memoryStream != null)
                {
                    memoryStream.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Stacks bottomImage under topImage on a 24-bit canvas as wide as the wider image and as
        /// tall as both together. A null topImage yields a clone of bottomImage. Both inputs stay
        /// with the caller.
        /// </summary>
        public static Bitmap MergeBottomImage(Bitmap topImage, Bitmap bottomImage)
        {
            if (topImage == null)
            {
                return (Bitmap)bottomImage.Clone();
            }
            Bitmap bitmap = new Bitmap(Math.Max(topImage.Width, bottomImage.Width), topImage.Height + bottomImage.Height, PixelFormat.Format24bppRgb);
            Graphics graphics = Graphics.FromImage(bitmap);
            try
            {
                // Drawing at a point places the images edge to edge, with the bottom image
                // starting at the top image's height.
                graphics.DrawImage(topImage, 0, 0);
                graphics.DrawImage(bottomImage, 0, topImage.Height);
            }
            finally
            {
                if (graphics != null)
                {
                    graphics.Dispose();
                }
            }
            Bitmap merged = (Bitmap)bitmap.Clone();
            bitmap.Dispose();
            return merged;
        }
    }
}
