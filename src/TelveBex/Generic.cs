/*
 * Size that a text takes when drawn with a font on a given surface, in the surface's units.
 */
using System.Drawing;

namespace TelveBex
{
    public static class Generic
    {
        public static SizeF GetStringSizeInPixel(Graphics graphics, Font font, string text)
        {
            return graphics.MeasureString(text, font);
        }
    }
}
