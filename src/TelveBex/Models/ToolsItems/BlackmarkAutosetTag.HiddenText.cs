/*
 * Stands in for hidden text that is not in the source: the decoder that the callers use, with its
 * signature. The text and its table are not here, so each call yields an empty string.
 */
namespace TelveBex.Models.ToolsItems
{
    public partial class BlackmarkAutosetTag
    {
        internal static string DecryptString(long index, int key, int length, object unused)
        {
            return string.Empty;
        }
    }
}
