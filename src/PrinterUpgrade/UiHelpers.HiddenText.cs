/*
 * Stands in for hidden text that is not in the source: the tables that DecodeString reads. They are
 * all zero, so every call decodes an empty string.
 */
namespace PrinterUpgrade
{
    internal sealed partial class UiHelpers
    {
        private static readonly object encodedChars = new char[65536];

        private static readonly object lockObject = new string[65536];

        private static readonly object charTable = new char[1];
    }
}
