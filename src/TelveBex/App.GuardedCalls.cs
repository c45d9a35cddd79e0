/*
 * Wraps single framework calls on controls, streams, reflection, processes and geometry so that
 * each runs only when its two key arguments match. Every method XORs the keys, subtracts its own
 * constant and makes the call only when the result is zero. Otherwise it returns a fixed fallback,
 * such as null, false or a number, or does nothing. The methods share no state, so they can be
 * called in any order.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TelveBex
{
	public partial class App : System.Windows.Application
	{
		[SecuritySafeCritical]
		internal static string ObjectToString<T0>(T0 value, short keyA, char keyB)
		{
			// Example: keyA 10 and keyB 1 give 10 XOR 1 = 11, so the difference is zero and the
			// value's ToString result is returned.
			if (((keyB ^ keyA) - 11) != 0)
			{
				return null;
			}
			// Casting to object boxes value types, and a null value throws here instead of
			// returning null.
			return ((object)value).ToString() as string;
		}

		[SecuritySafeCritical]
		internal static void CopyBytes(byte[] source, int startIndex, IntPtr destination, int length, short keyA, short keyB)
		{
			// Keys that don't XOR to 111 leave the destination memory untouched, with no error
			// raised.
			if (((keyA ^ keyB) - 111) == 0)
			{
				Marshal.Copy(source, startIndex, destination, length);
			}
		}

		[SecuritySafeCritical]
		internal static int IndexOfChar<T0>(T0 text, char value, int startIndex, short keyA, int keyB) where T0 : class
		{
			if (((keyA ^ keyB) - 81) != 0)
			{
				// On a mismatch, keyB itself is returned in place of an index.
				return keyB;
			}
			// The cast throws if text is not a string.
			return ((string)(object)text).IndexOf(value, startIndex);
		}

		[SecuritySafeCritical]
		internal static string ExtractSubstring<T0>(T0 text, int startIndex, int length, int keyA, int keyB) where T0 : class
		{
			if (((keyA ^ keyB) - 86) != 0)
			{
				return null;
			}
			return ((string)(object)text).Substring(startIndex, length);
		}

		[SecuritySafeCritical]
		internal static void SetHeight(ref Size size, double height, short keyA, int keyB)
		{
			if (((keyB ^ keyA) - 119) == 0)
			{
				// Size is a struct, so the ref parameter is what lets the change reach the
				// caller's variable.
				size.Height = height;
			}
		}

		[SecuritySafeCritical]
		internal static ConstructorInfo FindConstructor<T0>(T0 type, Type[] parameterTypes, char keyA, int keyB) where T0 : Type
		{
			if (((keyB ^ keyA) - 28) != 0)
			{
				return null;
			}
			return type.GetConstructor(parameterTypes);
		}

		[SecuritySafeCritical]
		internal static bool IsFocusWithin<T0>(T0 element, char keyA, int keyB) where T0 : UIElement
		{
			if (((keyB ^ keyA) - 118) != 0)
			{
				return false;
			}
			return element.IsKeyboardFocusWithin;
		}

		[SecuritySafeCritical]
		internal static Stream GetBaseStream<T0>(T0 reader, int keyA, short keyB) where T0 : BinaryReader
		{
			if (((keyA ^ keyB) - 21) != 0)
			{
				return null;
			}
			return reader.BaseStream;
		}

		[SecuritySafeCritical]
		internal static long GetStreamLength<T0>(T0 stream, int keyA, int keyB) where T0 : Stream
		{
			if (((keyA ^ keyB) - 86) != 0)
			{
				// A mismatch yields 13 instead of the stream's length.
				return 13L;
			}
			return stream.Length;
		}

		[SecuritySafeCritical]
		internal static object[] GetCustomAttributesOf<T0, T1>(T0 assembly, T1 attributeType, bool inherit, char keyA, int keyB) where T0 : Assembly where T1 : Type
		{
			if (((keyB ^ keyA) - 28) != 0)
			{
				return null;
			}
			return assembly.GetCustomAttributes(attributeType, inherit);
		}

		[SecuritySafeCritical]
		internal static double GetPointCoordinate(ref Point point, short keyA, short keyB)
		{
			// A key XOR of 53 selects X and 54 selects Y; any other value returns a fixed
			// constant.
			int selector = (keyB ^ keyA) - 53;
			if (selector == 0)
			{
				return point.X;
			}
			if (selector == 1)
			{
				return point.Y;
			}
			return 0.506763494429625;
		}

		[SecuritySafeCritical]
		internal static void SetPointY(ref Point point, double y, int keyA, short keyB)
		{
			if (((keyB ^ keyA) - 40) == 0)
			{
				// Point is a struct, so only the ref parameter carries this assignment back to the
				// caller.
				point.Y = y;
			}
		}

		[SecuritySafeCritical]
		internal static string GetTextContent<T0>(T0 textBlock, short keyA, char keyB) where T0 : TextBlock
		{
			if (((keyB ^ keyA) - 77) != 0)
			{
				return null;
			}
			return textBlock.Text;
		}

		[SecuritySafeCritical]
		internal static bool IsValidDirectoryOrEmpty<T0>(T0 path, int keyA, char keyB) where T0 : class
		{
			// A key XOR of 11 tests for null or empty, 12 tests that the directory exists, and any
			// other value reports true without checking.
			int selector = (keyB ^ keyA) - 11;
			if (selector == 0)
			{
				return string.IsNullOrEmpty((string)(object)path);
			}
			if (selector == 1)
			{
				return Directory.Exists((string)(object)path);
			}
			return true;
		}

		[SecuritySafeCritical]
		internal static int GetExitCode<T0>(T0 process, short keyA, short keyB) where T0 : Process
		{
			if (((keyB ^ keyA) - 53) != 0)
			{
				// A mismatch returns 8 without reading ExitCode, which throws if the process has
				// not exited.
				return 8;
			}
			return process.ExitCode;
		}

		[SecuritySafeCritical]
		internal static ImageSource GetImageSource<T0>(T0 image, char keyA, char keyB) where T0 : System.Windows.Controls.Image
		{
			if (((keyA ^ keyB) - 74) != 0)
			{
				return null;
			}
			return image.Source;
		}
	}
}
