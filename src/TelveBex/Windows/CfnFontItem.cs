/*
 * One cell of the character map in the CfnFont window: like a FontList cell (image, tooltip,
 * index as text and number, size, canvas position and table position), plus the character's
 * pixel mask, which the copy commands read.
 */
using System.Windows;
using System.Windows.Controls;
using TelveBex.Views;

namespace TelveBex.Windows
{
    public class CfnFontItem
    {
        public Image Image { get; set; }
        public UICharTooltip ToolTipsObj { get; set; }
        public string Tag { get; set; }
        public int ichar { get; set; }
        public Size Size { get; set; }
        public Point Position { get; set; }
        public Point GridPosition { get; set; }
        public bool[,] FontBuffer { get; set; }
    }
}
