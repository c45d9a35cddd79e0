/*
 * Stands in for hidden text that is not in the source: the decoder that the callers use, with its
 * signature. The text and its table are not here, so each call yields an empty string.
 */
namespace XamlGeneratedNamespace
{
    public sealed partial class GeneratedInternalTypeHelper
    {
        internal static string DecodeString(int index, int key, object unused)
        {
            return string.Empty;
        }
    }
}
