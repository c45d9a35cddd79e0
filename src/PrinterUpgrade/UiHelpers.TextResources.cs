/*
 * Stands in for text resources that are not in the source: the localized setup text that callers
 * compare a typed answer with, and the localized black mark bitmap. Neither is here, so the text is
 * empty (every caller rejects an empty answer first, so no answer matches) and the bitmap is null.
 */
namespace PrinterUpgrade
{
    internal sealed partial class UiHelpers
    {
        internal static string LocalizedSetupText()
        {
            return string.Empty; // hidden text, not in the source
        }

        internal static System.Drawing.Image LocalizedBlackmarkBitmap()
        {
            return null;
        }
    }
}
