/*
 * Stands in for hidden text that is not in the source: the decoders that the callers use, with their
 * signatures. The text and its tables are not here, so each call yields an empty string.
 */
namespace TelveBex.Tools
{
    public static partial class ConsoleManager
    {
        internal static string DecodeText(int key, int index, object unused)
        {
            return string.Empty;
        }

        internal static string DecodeTextWide(int key, int index, long unused)
        {
            return string.Empty;
        }

        internal static string DecodeTextObject(int key, object unused, int index)
        {
            return string.Empty;
        }

        internal static string LoadString(string resourceId)
        {
            return string.Empty; // hidden text, not in the source
        }

        internal static string ThreadDecrypt(string fallback, object textId, params object[] args)
        {
            return string.Empty;
        }
    }
}
