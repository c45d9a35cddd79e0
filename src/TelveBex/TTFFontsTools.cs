/*
 * Reads font names and draws sample-text preview bitmaps for two kinds of font data. Printer soft
 * fonts are parsed by SoftFont and drawn glyph by glyph from its character images. TrueType or
 * OpenType bytes are loaded into GDI and a GDI+ PrivateFontCollection and drawn as a filled text
 * path. Each entry point has a file-path overload that reads the bytes and swallows every failure,
 * and a byte overload that does the work. Results are two index-aligned arrays, one name and one
 * preview per family, with null previews when width, height or sample text is zero or empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Drawing.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Drawing.Drawing2D;
using TelveBex.Communication;
using TelveBex.Models;


namespace TelveBex
{
    /// <summary>
    /// Stateless helpers: every method is static and no fields are shared, so calls may come in any
    /// order.
    /// </summary>
    public static class TTFFontsTools
    {
        #region API function
        [DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int RemoveFontResourceEx(string lpszFilename, int fl, IntPtr pdv);

        [DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int RemoveFontMemResourceEx(IntPtr hFonts);

        /// <summary>
        /// Installs the font bytes for GDI; the returned handle is later released with
        /// RemoveFontMemResourceEx, and pcFonts receives the number of fonts installed.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr AddFontMemResourceEx(IntPtr pbFont, uint cbFont, IntPtr pdv,[In] ref uint pcFonts);
        #endregion

        #region

        /// <summary>
        /// 获取软字体的名字
        /// </summary>
        /// <param name="strFilePath"></param>
        /// <param name="strTextSample"></param>
        /// <param name="iPreviewW"></param>
        /// <param name="iPreviewH"></param>
        /// <returns></returns>
        public static FontInfo GetSoftFontInfo(string strFilePath, string strTextSample, int iPreviewW, int iPreviewH)
        {
            var fontInfo = new FontInfo();

            // Any exception from reading the file or parsing the font is swallowed, so the caller
            // gets the empty FontInfo built above rather than an error.
            try
            {
                byte[] fontBytes = File.ReadAllBytes(strFilePath);

                fontInfo = GetSoftFontInfo(fontBytes, strTextSample, iPreviewW, iPreviewH);
            }
            catch (Exception)
            {
            }
            return fontInfo;
        }

        /// <summary>
        /// 获取软字体的名字
        /// </summary>
        /// <param name="fontBytes"></param>
        /// <param name="strTextSample"></param>
        /// <param name="iPreviewW"></param>
        /// <param name="iPreviewH"></param>
        /// <returns></returns>
        public static FontInfo GetSoftFontInfo(byte[] fontBytes, string strTextSample, int iPreviewW, int iPreviewH)
        {
            var fontInfo = new FontInfo();
            var fontName = new List<string>();
            Bitmap printBmp = null;
            List<Bitmap> preview = new List<Bitmap>();
            SoftFont curFont = new SoftFont();
            // Load is not guarded here, so a parse failure reaches the caller of this overload;
            // only the path overload catches it.
            curFont.Load(fontBytes);
            // A soft font carries exactly one name, so both result arrays have length one.
            fontName.Add(curFont.Name);

            #region 预览
            //获取字体的 image 赋值到图片控件
            if (iPreviewW == 0 || iPreviewH == 0 || string.IsNullOrEmpty(strTextSample))
            {
                // A null entry keeps the preview array the same length as the name array when no
                // preview is wanted.
                preview.Add(null);
            }
            else
            {
                // The cloned bitmap is the one placed in the result.
                Bitmap previewBmp = GetPreview(curFont, strTextSample, iPreviewW, iPreviewH);
                printBmp = (Bitmap)previewBmp.Clone();
                previewBmp.Dispose();
                preview.Add(printBmp);
            }

            #endregion

            fontInfo.FontName = fontName.ToArray();
            fontInfo.BmpPreview = preview.ToArray();
            return fontInfo;
        }

        /// <summary>
        /// 把字体转成位图
        /// </summary>
        /// <param name="curFont"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        private static Bitmap GetPreview(SoftFont curFont, string text, int width, int height)
        {
            // The output keeps the requested size; the text strip is scaled to its height, and
            // anything wider than width is cut off at the right edge.
            Bitmap bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            Graphics graphics = Graphics.FromImage(bitmap);

            graphics.FillRectangle(Brushes.White, 0, 0, bitmap.Width, bitmap.Height);

            int X = 0;
            int Y = 0;
            Image charImage;
            SoftFont.SoftFontChar info = new SoftFont.SoftFontChar();

            int baseline = curFont.Baseline;
            // Orientation 0 lays glyphs left to right in a strip CellWidth per character wide and
            // CellHeight tall; any other value builds a vertical strip and turns it afterwards.
            if (curFont.Orientation == 0)
            {
                Bitmap textBmp = new Bitmap(curFont.CellWidth * text.Length, curFont.CellHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                Graphics textGraphics = Graphics.FromImage(textBmp);
                textGraphics.FillRectangle(Brushes.White, 0, 0, textBmp.Width, textBmp.Height);

                for (int charIndex = 0; charIndex < text.Length; ++charIndex)
                {
                    charImage = curFont.GetCharImage(text[charIndex], ref info);
                    if (charImage == null)
                    {
                        // Characters without an image are skipped and do not advance the pen, so
                        // the following glyphs close up.
                        continue;
                    }
                    // LeftOffset shifts the glyph from the pen, and baseline minus TopOffset
                    // lowers its top so every glyph sits on the font's baseline row.
                    textGraphics.DrawImage(charImage, X + info.LeftOffset, Y + (baseline - info.TopOffset));
                    charImage.Dispose();
                    // The advance is a quarter of DeltaX, truncated by integer division; for
                    // example, a DeltaX of 50 moves the pen 12 pixels.
                    X += info.DeltaX / 4;//计算下一字符的横坐标
                }
                textGraphics.Dispose();

                // Width is recomputed in integer math to keep the strip's aspect ratio at the
                // preview height: five 20x30 cells make a 100x30 strip, which a 60-pixel preview
                // draws 200 pixels wide.
                width = height * textBmp.Width / textBmp.Height;
                graphics.DrawImage(textBmp, 0, 0, width, height);
                textBmp.Dispose();
            }
            else
            {
                Bitmap textBmp = new Bitmap(curFont.CellHeight, curFont.CellWidth * text.Length, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                Graphics textGraphics = Graphics.FromImage(textBmp);
                textGraphics.FillRectangle(Brushes.White, 0, 0, textBmp.Width, textBmp.Height);

                // The pen starts at the bottom of the tall strip, and each character moves it
                // upward by a quarter of DeltaX; baseline is added on the X axis because the cell
                // lies on its side.
                Y = textBmp.Height;
                for (int charIndex = 0; charIndex < text.Length; ++charIndex)
                {
                    charImage = curFont.GetCharImage(text[charIndex], ref info);
                    if (charImage == null)
                    {
                        continue;
                    }
                    textGraphics.DrawImage(charImage, X + (baseline + info.LeftOffset), Y - info.TopOffset);
                    charImage.Dispose();
                    Y -= info.DeltaX / 4;//计算下一字符的纵坐标
                }
                textGraphics.Dispose();

                // textBmp is passed by reference with Rotate90FlipNone, and the aspect ratio below
                // reads whatever bitmap the call leaves in it.
                GenericGraphicTools.RotateFlip(ref textBmp, RotateFlipType.Rotate90FlipNone);
                width = height * textBmp.Width / textBmp.Height;
                graphics.DrawImage(textBmp, 0, 0, width, height);
                textBmp.Dispose();
            }

            graphics.Dispose();
            return bitmap;
        }
        #endregion
        static public FontInfo GetFontTTFInfo(string strFilePath,string strTextSample,int iPreviewW,int iPreviewH)
        {
            var fontInfo = new FontInfo();

            // As with the soft-font path overload, read or load failures are swallowed and an
            // empty FontInfo is returned.
            try
            {
                //获取字体的 bytes,Bytes 是 ttf 的原始文件
                byte[] fontBytes = File.ReadAllBytes(strFilePath);

                fontInfo = GetFontTTFInfo(fontBytes, strTextSample, iPreviewW, iPreviewH);
            }
            catch (Exception)
            {
            }
            return fontInfo;
        }

        /// <summary>
        /// 获取TTF字体的名字
        /// </summary>
        /// <param name="fontBytes"></param>
        /// <param name="strTextSample"></param>
        /// <param name="iPreviewW"></param>
        /// <param name="iPreviewH"></param>
        /// <returns></returns>
        static public FontInfo GetFontTTFInfo(byte[] fontBytes, string strTextSample, int iPreviewW, int iPreviewH)
        {
            var fontInfo = new FontInfo();
            var fontName = new List<string>();
            List<Bitmap> preview = new List<Bitmap>();

            PrivateFontCollection collection = new PrivateFontCollection();

            //添加字体到私有字体集
            IntPtr fontPtr = IntPtr.Zero;

            uint dummy = 0;

            IntPtr hdl = IntPtr.Zero;
            // If any step here fails, the collection may hold no families, which sends the call to
            // the signature check below.
            try
            {
                // The bytes are copied to unmanaged memory because both AddFontMemResourceEx and
                // AddMemoryFont take a pointer and a length.
                fontPtr = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(fontBytes.Length);
                System.Runtime.InteropServices.Marshal.Copy(fontBytes, 0, fontPtr, fontBytes.Length);

                // hdl is kept so that the GDI copy can be removed at the end; dummy only receives
                // the installed font count.
                hdl = AddFontMemResourceEx(fontPtr, (uint)fontBytes.Length, IntPtr.Zero, ref dummy);
                // The GDI+ collection is what the family loop below enumerates.
                collection.AddMemoryFont(fontPtr, fontBytes.Length);
            }
            catch (Exception)
            {
            }

            //查找所有的字库
            int iIndex = 0;

            // One name and one preview are added per family, so the two lists stay index-aligned.
            while (true)
            {
                if (iIndex >= collection.Families.Length)
                {
                    break;
                }

                FontFamily fontFamily = collection.Families[iIndex];

                fontName.Add(fontFamily.Name);

                #region                 //获取字体的 image 赋值到图片控件
                if (iPreviewW == 0 || iPreviewH == 0 || String.IsNullOrEmpty(strTextSample))
                {
                    preview.Add(null);
                }
                else
                {
                    // The preview is drawn while the collection is still alive, because the
                    // collection is disposed at the end of this method.
                    Bitmap previewBmp = GetPreViewImage(fontFamily, strTextSample, iPreviewW, iPreviewH);
                    Bitmap printBmp = (Bitmap)previewBmp.Clone();
                    previewBmp.Dispose();
                    preview.Add(printBmp);
                }
                #endregion

                ++iIndex;
            }

            if (fontName.Count > 0)
            {
                fontInfo.FontName = fontName.ToArray();
                fontInfo.BmpPreview = preview.ToArray();
            }
            else
            {
                // When no family loaded, the header signature decides between a placeholder entry
                // with a null preview and leaving FontName and BmpPreview unset.
                if (IsOTFEFont(fontBytes))
                {
                    fontName.Add("UnSupportFont(OTFE)");
                    preview.Add(null);
                    fontInfo.FontName = fontName.ToArray();
                    fontInfo.BmpPreview = preview.ToArray();
                }
            }

            #region 释放添加到系统的字体
            //移除字体 添加到系统内存的字体
            //通过AddFontMemResourceEx 添加的字体建议使用RemoveFontMemResourceEx删除
            try
            {
                // hdl is IntPtr.Zero if installation failed; the return value is ignored either
                // way.
                RemoveFontMemResourceEx(hdl);
            }
            catch (Exception)
            {
            }

            try
            {
                if (collection != null)
                {
                    // The names are already copied into strings and the previews rendered, so
                    // nothing in fontInfo depends on the collection after this point.
                    collection.Dispose();
                    collection = null;
                }
            }
            catch (Exception)
            {
            }

            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(fontPtr);

            #endregion

            return fontInfo;
        }

        /// <summary>
        /// 给定一串字符串,某个字体把它转换成一张一维标签图片
        /// </summary>
        /// <param name="fontFamily">字体</param>
        /// <param name="strText">转绘的字符串</param>
        /// <param name="iWidth">生成的长度</param>
        /// <param name="iHeight">生成的宽度</param>
        /// <returns></returns>
        static private Bitmap GetPreViewImage(FontFamily fontFamily, string strText, int iWidth, int iHeight)
        {
            int iFontStyle;
            #region 取字体的样式
            // Picks the first available of Regular, Bold, Italic and Underline, in that order, and
            // falls back to Regular when none is reported; the same style is used both to size and
            // to draw the text.
            if (fontFamily.IsStyleAvailable(FontStyle.Regular))
            {
                iFontStyle = (int)FontStyle.Regular;
            }
            else if (fontFamily.IsStyleAvailable(FontStyle.Bold))
            {
                iFontStyle = (int)FontStyle.Bold;
            }
            else if (fontFamily.IsStyleAvailable(FontStyle.Italic))
            {
                iFontStyle = (int)FontStyle.Italic;
            }
            else if (fontFamily.IsStyleAvailable(FontStyle.Underline))
            {
                iFontStyle = (int)FontStyle.Underline;
            }
            else
            {
                iFontStyle = (int)FontStyle.Regular;
            }
            #endregion

            Bitmap bitmap = new Bitmap(iWidth, iHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            Graphics graphics = Graphics.FromImage(bitmap);

            graphics.FillRectangle(Brushes.White, 0, 0, iWidth, iHeight);//画一矩形：指定白色画刷、起点、宽度和高度。

            GraphicsPath graphicsPath = new GraphicsPath();

            // The path starts at the top-left corner, sized by GetFontSize so that ascent plus
            // descent stays within iHeight; text longer than iWidth is clipped at the right.
            graphicsPath.AddString(strText, fontFamily, iFontStyle, GetFontSize(fontFamily, iHeight, (FontStyle)iFontStyle), new Point(0, 0), StringFormat.GenericDefault);//添加指定颜色的字符串

            //获取相应的GraphicsPath  
            graphics.FillPath(Brushes.Black, graphicsPath);
            graphicsPath.Dispose();

            graphics.Dispose();

            return bitmap;
        }

        /// <summary>
        /// 使预览图期望高度是iHeight(适当缩小)
        /// </summary>
        /// <param name="fontFamily"></param>
        /// <param name="iPreviewHeight">期望图片高度</param>
        /// <param name="fontStyle"></param>
        /// <returns></returns>
        static private int GetFontSize(FontFamily fontFamily, int iPreviewHeight, FontStyle fontStyle)
        {
            Font newFont;

            float fAscent = 0;
            float fDescent = 0;

            // Sizes are tried upward from 1, and index trails one step behind, holding the last
            // size whose height still fell short.
            int iFontSize = 1;
            int index = 1;

            //从1到1000，匹配字体大小
            while (true)
            {
                //找到一个合适的字体，使之成像达到期望高度时，寻找结束
                newFont = new Font(fontFamily, iFontSize, fontStyle, GraphicsUnit.Pixel);

                int iCellAscent = fontFamily.GetCellAscent(fontStyle);
                int iCellDescent = fontFamily.GetCellDescent(fontStyle);

                // Ascent and descent in pixels are the font's Height scaled by the cell ascent or
                // descent over the em height.
                fAscent = (float)(newFont.Height * iCellAscent) / fontFamily.GetEmHeight(fontStyle);
                fDescent = (float)(newFont.Height * iCellDescent) / fontFamily.GetEmHeight(fontStyle);
                newFont.Dispose();

                // The first size whose truncated total reaches the target stops the search, and
                // the size before it is returned. For a 40-pixel preview, if size 34 gives 39.6
                // and size 35 gives 40.5, the result is 34; if size 1 already reaches the target,
                // 1 is returned.
                if ((int)(fAscent + fDescent) >= iPreviewHeight)
                {
                    break;
                }
                index = iFontSize;
                ++iFontSize;

                //设置字体的高度在1到1000
                if (iFontSize >= 1000)
                {
                    // If no size below 1000 reaches the target, the loop stops here and 999 is
                    // returned.
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// 判断软字体是否是otfe
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        static private bool IsOTFEFont(byte[] b)
        {
            // Compares the leading bytes against two fixed signatures, the first spanning five
            // bytes and the second four; any other header returns false. The array is indexed
            // directly, so it must hold those bytes.
            if (b[0] == 0 && b[1] == 1 && b[2] == 0 && b[3] == 0 && b[4] == 0)
            {
                return true;
            }
            if (b[0] == 79 && b[1] == 84 && b[2] == 84 && b[3] == 79)
            {
                return true;
            }
            return false;
        }
    }
}
