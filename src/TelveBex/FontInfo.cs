/*
 * Holds an array of font names and an array of preview bitmaps behind plain get/set properties,
 * with no copying, null checks or check that the two lengths match.
 */
namespace TelveBex
{
    using System.Drawing;

    /// <summary>
    /// 字体信息
    /// </summary>
    public class FontInfo
    {
        /// <summary>
        /// 字体名称
        /// </summary>
        private string[] _FontName;

        /// <summary>
        /// 字体预览图
        /// </summary>
        private Bitmap[] _BmpPreview;

        /// <summary>
        /// 字体名称
        /// </summary>
        /// <value>The name of the font.</value>
        public string[] FontName
        {
            // Returns the stored array itself, so callers share its elements with this object.
            get { return _FontName; }
            set { _FontName = value; }
        }

        /// <summary>
        /// 字体压缩位图
        /// </summary>
        /// <value>The BMP preview.</value>
        public Bitmap[] BmpPreview
        {
            get { return _BmpPreview; }
            set { _BmpPreview = value; }
        }
    }
}
