/*
 * One cell of the character map in the CfnFont window: a FontList cell plus the character's pixel
 * mask, which the copy commands read.
 */
namespace TelveBex.Windows
{
    public class CfnFontItem : FontItem
    {
        public bool[,] FontBuffer { get; set; }
    }
}
