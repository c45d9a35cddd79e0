/*
 * Supplies static helpers for the date and time settings page. Three decoders rebuild text from
 * char tables and store each result in a per-table cache, so each entry is rebuilt only once.
 * InitializeResolverHook subscribes a resource resolver once per application domain. The remaining
 * wrappers run a framework call only when their two guard arguments XOR to a fixed constant;
 * otherwise they return null, a default value or a fallback type.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TelveBex.Models.ToolsItems
{
	public partial class SetDateTimeTag : ToolTag
	{
		/// <summary>
		/// Set to true before the handler is attached and never cleared, so at most one
		/// subscription is made.
		/// </summary>
		private static bool flagReady;

		/// <summary>
		/// Key chars used by DecodeString; each decoder pairs its own source table, key table and
		/// string cache.
		/// </summary>
		private static readonly Array sharedArray;

		private static readonly Array charSource;

		private static readonly object syncLock;

		private static readonly object charBuffer;

		private static readonly object encodedChars;

		private static readonly object stringLookup;

		private static readonly object keyChars;

		private static readonly object encodedSource;

		private static readonly Array entryTable;

		[SecuritySafeCritical]
		internal static void InitializeResolverHook()
		{
			// The check outside the lock is a fast path; the check inside the lock stops two
			// racing callers from both subscribing.
			if (flagReady)
			{
				return;
			}
			lock (typeof(SetDateTimeTag))
			{
				if (!flagReady)
				{
					flagReady = true;
					AppDomain.CurrentDomain.ResourceResolve += new ResolveEventHandler(BlackmarkAutosetTag.ResolveAssembly);
				}
			}
		}

		internal static string DecodeString(Assembly assembly, int firstKey, int secondKey, string fallback)
		{
			// The two keys combined with a fixed constant give the start of one entry in
			// charSource.
			int offset = secondKey ^ 40859462 ^ firstKey;
			char[] source = (char[])charSource;
			int index = source[offset];
			// The first and third chars of the entry, XORed together, give the cache slot, so
			// repeat calls return early without decoding.
			index = source[offset + 2] ^ index;
			string cached = ((string[])syncLock)[index];
			if (cached != null)
			{
				return cached;
			}
			char[] key = (char[])(object)sharedArray;
			int position = offset;
			StringBuilder builder = new StringBuilder();
			char seed = source[position];
			int header = source[position + 1] ^ seed;
			position += 3;
			// The header packs the length in bits 0–4 and 6–15. For example, header 71 gives 7 |
			// (64 >> 1) = 39 chars, and bit 5 is clear.
			int length = header & 31 | (header & 65472) >> 1;
			if ((header & 32) != 0)
			{
				// When bit 5 is set, one more char (XOR seed) adds 15 low bits for long entries,
				// and the body starts one char later.
				length = length << 15 | source[position++] ^ seed;
			}
			int keyLength = key.Length;
			for (int i = 1; i <= length; i++)
			{
				// The body is read from its last char backward. Each char is XORed with the seed
				// and with a key char chosen by (i + position + 17) modulo the key length.
				builder.Append((char)(seed ^ source[position + length - i] ^ key[(i + position + 17) % keyLength]));
			}
			// The result is stored before returning, so the cache slot also serves as the null
			// check for later calls.
			string result = builder.ToString();
			((string[])syncLock)[index] = result;
			return result;
		}

		/// <summary>
		/// Uses the same entry layout and cache rule as DecodeString, with a different constant and
		/// its own tables.
		/// </summary>
		internal static string DecodeNameString(int firstKey, int secondKey, Assembly assembly, Type type)
		{
			int offset = secondKey ^ 782117142 ^ firstKey;
			char[] source = (char[])encodedChars;
			int index = source[offset];
			index = source[offset + 2] ^ index;
			string cached = ((string[])stringLookup)[index];
			if (cached != null)
			{
				return cached;
			}
			char[] key = (char[])charBuffer;
			int position = offset;
			StringBuilder builder = new StringBuilder();
			char seed = source[position];
			int header = source[position + 1] ^ seed;
			position += 3;
			int length = header & 31 | (header & 65472) >> 1;
			if ((header & 32) != 0)
			{
				length = length << 15 | source[position++] ^ seed;
			}
			int keyLength = key.Length;
			for (int i = 1; i <= length; i++)
			{
				builder.Append((char)(seed ^ source[position + length - i] ^ key[(i + position + 17) % keyLength]));
			}
			string result = builder.ToString();
			((string[])stringLookup)[index] = result;
			return result;
		}

		/// <summary>
		/// Uses the same entry layout again, with its own constant and its own source, key and
		/// cache tables.
		/// </summary>
		internal static string DecodeLiteral(Assembly assembly, int firstKey, int secondKey)
		{
			int offset = secondKey ^ 1553389850 ^ firstKey;
			char[] source = (char[])encodedSource;
			int index = source[offset];
			index = source[offset + 2] ^ index;
			string cached = ((string[])(object)entryTable)[index];
			if (cached != null)
			{
				return cached;
			}
			char[] key = (char[])keyChars;
			int position = offset;
			StringBuilder builder = new StringBuilder();
			char seed = source[position];
			int header = source[position + 1] ^ seed;
			position += 3;
			int length = header & 31 | (header & 65472) >> 1;
			if ((header & 32) != 0)
			{
				length = length << 15 | source[position++] ^ seed;
			}
			int keyLength = key.Length;
			for (int i = 1; i <= length; i++)
			{
				builder.Append((char)(seed ^ source[position + length - i] ^ key[(i + position + 17) % keyLength]));
			}
			string result = builder.ToString();
			((string[])(object)entryTable)[index] = result;
			return result;
		}

		[SecuritySafeCritical]
		internal static DateTime GetTimestamp(char check, short guard)
		{
			// Returns the local time only for the matching guard pair; any other pair yields
			// DateTime.MinValue.
			if ((guard ^ check) == 113)
			{
				return DateTime.Now;
			}
			return default(DateTime);
		}

		[SecuritySafeCritical]
		internal static Type GetObjectType<T0>(T0 value, short guard, char check)
		{
			if ((check ^ guard) == 126)
			{
				return ((object)value).GetType();
			}
			// When the guard pair does not match, this returns a fixed type instead of the runtime
			// type of value.
			return typeof(PSWHeaderFonts);
		}

		[SecuritySafeCritical]
		internal static string GetExceptionMessage<T0>(T0 exception, short guard, int check) where T0 : Exception
		{
			if ((guard ^ check) == 80)
			{
				return exception.Message;
			}
			return null;
		}

		[SecuritySafeCritical]
		internal static void SetEdgeMode<T0>(T0 element, EdgeMode mode, short guard, short check) where T0 : DependencyObject
		{
			if ((guard ^ check) == 110)
			{
				RenderOptions.SetEdgeMode(element, mode);
			}
		}

		[SecuritySafeCritical]
		internal static CultureInfo GetInvariantCulture(short guard, char check)
		{
			if ((guard ^ check) == 58)
			{
				return CultureInfo.InvariantCulture;
			}
			return null;
		}

		[SecuritySafeCritical]
		internal static void SetMediaSource<T0, T1>(T1 media, T0 source, short guard, short check) where T0 : Uri where T1 : MediaElement
		{
			if ((guard ^ check) == 110)
			{
				media.Source = source;
			}
		}

		[SecuritySafeCritical]
		internal static string ConcatStrings<T0, T1, T2, T3>(T1 first, T3 second, T2 third, T0 fourth, short guard, short check) where T0 : class where T1 : class where T2 : class where T3 : class
		{
			if ((guard ^ check) == 5)
			{
				// Each argument is cast to string, so a non-string object throws
				// InvalidCastException, while null becomes empty in the result.
				return string.Concat((string)(object)first, (string)(object)second, (string)(object)third, (string)(object)fourth);
			}
			return null;
		}

		[SecuritySafeCritical]
		internal static bool MatchesPattern<T0, T1>(T0 pattern, T1 input, int guard, char check) where T0 : Regex where T1 : class
		{
			// The input is cast to string before matching, so a non-string argument throws
			// InvalidCastException.
			return pattern.IsMatch((string)(object)input);
		}

		[SecuritySafeCritical]
		internal static string InsertText<T0, T1>(T1 text, int index, T0 value, short guard, int check) where T0 : class where T1 : class
		{
			if ((check ^ guard) == 36)
			{
				// String.Insert throws if index is negative or beyond the text length.
				return ((string)(object)text).Insert(index, (string)(object)value);
			}
			return null;
		}

		[SecuritySafeCritical]
		internal static SolidColorBrush GetTransparentBrush(short guard, int check)
		{
			if ((guard ^ check) == 36)
			{
				return Brushes.Transparent;
			}
			return null;
		}
	}
}
