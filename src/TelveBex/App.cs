/*
 * Decodes strings from static character tables and caches each decoded string, alongside thin
 * wrappers over WPF and base-library calls. DecryptString reads a header at an offset derived from
 * its arguments, works out the string length, then rebuilds the text by XOR against a shared
 * source array. The result goes into a shared cache slot, so later calls for the same slot skip
 * decoding. The other methods each forward to a single framework member and return its result.
 */
using System;
using System.IO;
using System.Security;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace TelveBex
{
	public partial class App : Application
	{
		internal static string DecryptString(int index, char unusedChar, int unusedValue, int key)
		{
			// Both the key and the index feed the starting offset, so a wrong pair reads an
			// unrelated part of the table.
			int offset = key ^ 1812918540 ^ index;
			char[] table = (char[])charTable;
			// The slot comes from the table, not from the index, so distinct offsets may share one
			// cache entry.
			int slot = table[offset + 2] ^ table[offset];
			string[] cache = (string[])EmptyBuffer;
			string cached = cache[slot];
			if (cached != null)
			{
				return cached;
			}
			char[] source = (char[])sourceChars;
			StringBuilder builder = new StringBuilder();
			int position = offset;
			char mask = table[position];
			// Everything after the mask character is XORed with it before use.
			int header = table[position + 1] ^ mask;
			position += 3;
			// Bits 0–4 are kept and bits 6–15 move down one, e.g. header 69 gives 5 | 32 = 37; bit
			// 5 flags a 15-bit extension read from the next character.
			int length = (header & 31) | ((header & 65472) >> 1);
			if ((header & 32) != 0)
			{
				length = (length << 15) | (table[position++] ^ mask);
			}
			int sourceLength = source.Length;
			for (int i = 1; i <= length; i++)
			{
				// Encoded characters are read from the end of the run backwards, each XORed with
				// the mask and a source character chosen cyclically by modulo.
				builder.Append((char)(mask ^ table[position + length - i] ^ source[(i + position + 17) % sourceLength]));
			}
			string result = builder.ToString();
			cache[slot] = result;
			return result;
		}

		[SecuritySafeCritical]
		internal static void CloseWindow<TWindow>(TWindow window, short check1, int check2) where TWindow : Window
		{
			window.Close();
		}

		[SecuritySafeCritical]
		internal static string ConcatPair<TFirst, TSecond>(TFirst first, TSecond second, char check1, char check2)
		{
			return string.Concat(first, second);
		}

		[SecuritySafeCritical]
		internal static Encoding ResolveEncoding(short check1, int check2)
		{
			return Encoding.UTF8;
		}

		[SecuritySafeCritical]
		internal static void PauseThread(int milliseconds, int check1, short check2)
		{
			Thread.Sleep(milliseconds);
		}

		[SecuritySafeCritical]
		internal static string JoinStrings(string[] values, char check1, short check2)
		{
			return string.Concat(values);
		}

		[SecuritySafeCritical]
		internal static double GetElementWidth2<TElement>(TElement element, char check1, int check2) where TElement : FrameworkElement
		{
			return element.Width;
		}

		[SecuritySafeCritical]
		internal static string DecodeBytes<TEncoding>(TEncoding encoding, byte[] bytes, int index, int count, char check1, int check2) where TEncoding : Encoding
		{
			return encoding.GetString(bytes, index, count);
		}

		[SecuritySafeCritical]
		internal static double GetImageWidth<TImage>(TImage image, short check1, int check2) where TImage : ImageSource
		{
			return image.Width;
		}

		[SecuritySafeCritical]
		internal static int ParseInt<TValue>(TValue value, int check1, short check2) where TValue : class
		{
			// A non-string value fails the cast, and a non-numeric string makes int.Parse throw.
			return int.Parse((string)(object)value);
		}

		[SecuritySafeCritical]
		internal static int GetSelectedIndex<TSelector>(TSelector selector, int check1, short check2) where TSelector : Selector
		{
			return selector.SelectedIndex;
		}

		[SecuritySafeCritical]
		internal static char[] GetInvalidFileChars(short check1, char check2)
		{
			return Path.GetInvalidFileNameChars();
		}

		[SecuritySafeCritical]
		internal static string GetInputText<TArgs>(TArgs args, short check1, short check2) where TArgs : TextCompositionEventArgs
		{
			return args.Text;
		}

		[SecuritySafeCritical]
		internal static Key GetPressedKey<TArgs>(TArgs args, short check1, char check2) where TArgs : KeyEventArgs
		{
			return args.Key;
		}

		[SecuritySafeCritical]
		internal static void SetElementHeight<TElement>(TElement element, double height, int check1, int check2) where TElement : FrameworkElement
		{
			element.Height = height;
		}

		[SecuritySafeCritical]
		internal static object CloneObject<TSource>(TSource source, short check1, short check2)
		{
			// A source without ICloneable fails the cast.
			return ((ICloneable)source).Clone();
		}
	}
}
