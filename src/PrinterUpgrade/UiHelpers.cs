/*
 * Rebuilds stored text on demand from a shared character array and saves each result in a string
 * array slot, so later calls that reach the same slot return the saved string without decoding
 * again. The remaining methods each pass straight through to one framework property or call. They
 * ignore every parameter beyond the ones they forward.
 */
namespace PrinterUpgrade
{
    using System;
    using System.Collections;
    using System.Security;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;

    internal sealed partial class UiHelpers
    {
        internal static string DecodeString(UiHelpers b, int c, int e)
        {
            // The record's start offset is e XORed with the constant and c, so the two arguments
            // must combine to a real record start or the array reads throw.
            int start = e ^ 1108683728 ^ c;
            char[] source = (char[])encodedChars;
            // The cache slot is the XOR of the record's first and third characters. A filled slot
            // returns at once and skips decoding.
            int slot = source[start + 2] ^ source[start];
            string cached = ((string[])lockObject)[slot];
            if (cached != null)
            {
                return cached;
            }

            char[] key = (char[])(object)charTable;
            int index = start;
            // The first character is the mask. It is XORed into the header, into the optional
            // extra length character and into every payload character.
            char mask = source[index];
            int header = source[index + 1] ^ mask;
            index += 3;
            // The length keeps header bits 0–4 and shifts bits 6–15 down by one, dropping bit 5.
            // For example, header 69 gives 5 | (64 >> 1) = 37.
            int length = header & 31 | (header & 65472) >> 1;
            if ((header & 32) != 0)
            {
                // Bit 5 marks a long record: one more masked character fills the low 15 bits, and
                // index moves past it.
                length = length << 15 | source[index++] ^ mask;
            }

            StringBuilder builder = new StringBuilder();
            for (int position = 1; position <= length; position++)
            {
                // The payload is read backwards, so position 1 takes the last character. Each
                // character is XORed with the mask and with the key entry at (position + index +
                // 17) modulo the key length.
                builder.Append((char)(mask ^ source[index + length - position] ^ key[(position + index + 17) % key.Length]));
            }

            string result = builder.ToString();
            ((string[])lockObject)[slot] = result;
            return result;
        }

        [SecuritySafeCritical()]
        internal static ItemCollection GetItems<T0>(T0 b, short c, char e)
            where T0 : ItemsControl
        {
            return b.Items;
        }

        [SecuritySafeCritical()]
        internal static Array GetEnumValues<T0>(T0 b, char c, short e)
            where T0 : Type
        {
            return Enum.GetValues(b);
        }

        [SecuritySafeCritical()]
        internal static IEnumerator ToEnumerator<T0>(T0 b, int c, short e)
            where T0 : IEnumerable
        {
            return b.GetEnumerator();
        }

        [SecuritySafeCritical()]
        internal static long GetTicks(ref DateTime b, int c, int e)
        {
            return b.Ticks;
        }

        [SecuritySafeCritical()]
        internal static GridLength GetRowHeight<T0>(T0 b, short c, int e)
            where T0 : RowDefinition
        {
            return b.Height;
        }

        [SecuritySafeCritical()]
        internal static double AbsoluteValue(double b, short c, int e)
        {
            return Math.Abs(b);
        }

        [SecuritySafeCritical()]
        internal static string FormatText<T0>(T0 b, object[] c, short e, short f)
            where T0 : class
        {
            // b is cast to string, so a non-string argument throws InvalidCastException.
            return string.Format((string)(object)b, c);
        }

        [SecuritySafeCritical()]
        internal static string GetTextBoxText<T0>(T0 b, char c, short e)
            where T0 : TextBox
        {
            return b.Text;
        }

        [SecuritySafeCritical()]
        internal static string[] SplitText<T0>(T0 b, char[] c, char e, int f)
            where T0 : class
        {
            return ((string)(object)b).Split(c);
        }

        [SecuritySafeCritical()]
        internal static double ParseDouble<T0, T1>(T1 b, T0 c, char e, int f)
            where T0 : IFormatProvider
            where T1 : class
        {
            return double.Parse((string)(object)b, c);
        }

        [SecuritySafeCritical()]
        internal static int IndexOfAnyChar<T0>(T0 b, char[] c, int e, int f)
            where T0 : class
        {
            return ((string)(object)b).IndexOfAny(c);
        }

        [SecuritySafeCritical()]
        internal static char GetCharAt<T0>(T0 b, int c, int e, short f)
            where T0 : class
        {
            // c is a zero-based index; an index outside the string throws
            // IndexOutOfRangeException.
            return ((string)(object)b)[c];
        }

        [SecuritySafeCritical()]
        internal static void CloseWindow<T0>(T0 b, short c, short e)
            where T0 : Window
        {
            b.Close();
        }
    }
}
