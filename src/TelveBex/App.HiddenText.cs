/*
 * Stands in for hidden text that is not in the source: the tables that DecryptString reads. They are
 * all zero, so every call decodes an empty string.
 */
namespace TelveBex
{
    public partial class App
    {
        private static readonly object charTable = new char[65536];

        private static readonly object EmptyBuffer = new string[65536];

        private static readonly object sourceChars = new char[1];
    }
}
