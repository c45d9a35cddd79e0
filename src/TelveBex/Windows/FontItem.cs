/*
 * One cell of the font table in the FontList window: the image showing the character, its
 * tooltip, its index in the font (Tag as text and ichar as number, null and -1 for the empty
 * cells before the first character), its pixel size, its pixel position on the canvas and its
 * column and row in the table.
 */
using System.Windows;
using System.Windows.Controls;
using TelveBex.Views;

namespace TelveBex.Windows
{
    public class FontItem
    {
        public Image Image { get; set; }
        public UICharTooltip ToolTipsObj { get; set; }
        public string Tag { get; set; }
        public int ichar { get; set; }
        public Size Size { get; set; }
        public Point Position { get; set; }
        public Point GridPosition { get; set; }
    }
}
