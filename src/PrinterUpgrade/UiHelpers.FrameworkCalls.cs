/*
 * Thin static wrappers that each perform one framework call on their first argument and return the
 * result, covering type comparison, dispatcher access, last native error, media playback, assembly
 * reflection, native strings, stream I/O, shape fills, list selection, trimming, and visibility,
 * pixel format, newline and brush reads. The methods share no state and need no call order.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace PrinterUpgrade
{
	internal sealed partial class UiHelpers
	{
		[SecuritySafeCritical]
		internal static bool CompareTypes<T0, T1>(T1 b, T0 c, int e, int f) where T0 : Type where T1 : Type
		{
			// Casting both to Type uses Type's != operator, so the result is true when the two
			// types differ.
			bool result = (Type)b != (Type)c;
			return result;
		}

		[SecuritySafeCritical]
		internal static Dispatcher GetDispatcher<T0>(T0 b, short c, int e) where T0 : DispatcherObject
		{
			object result = b.Dispatcher;
			return result as Dispatcher;
		}

		[SecuritySafeCritical]
		internal static int GetWin32Error(int b, char c)
		{
			// Must run right after the native call that set the error, before any other call
			// overwrites it.
			int result = Marshal.GetLastWin32Error();
			return result;
		}

		[SecuritySafeCritical]
		internal static void PlayMedia<T0>(T0 b, char c, int e) where T0 : MediaElement
		{
			b.Play();
		}

		[SecuritySafeCritical]
		internal static Type[] GetAssemblyTypes<T0>(T0 b, char c, char e) where T0 : Assembly
		{
			// Throws ReflectionTypeLoadException if any type in the assembly cannot be loaded.
			object result = b.GetTypes();
			return (Type[])result;
		}

		[SecuritySafeCritical]
		internal static string PtrToString(IntPtr b, short c, short e)
		{
			// Reads characters up to the first null, and returns null for IntPtr.Zero.
			IEquatable<string> result = Marshal.PtrToStringAuto(b);
			return result as string;
		}

		[SecuritySafeCritical]
		internal static void WriteStream<T0>(T0 b, byte[] c, int e, int f, short m, short n) where T0 : Stream
		{
			// Writes f bytes of c, starting at offset e.
			b.Write(c, e, f);
		}

		[SecuritySafeCritical]
		internal static string GetAssemblyLocation<T0>(T0 b, int c, int e) where T0 : Assembly
		{
			// Empty for assemblies loaded from a byte array.
			IComparable result = b.Location;
			return result as string;
		}

		[SecuritySafeCritical]
		internal static void CloseStream<T0>(T0 b, char c, int e) where T0 : Stream
		{
			b.Close();
		}

		[SecuritySafeCritical]
		internal static void SetShapeFill<T0, T1>(T1 b, T0 c, int e, int f) where T0 : Brush where T1 : Shape
		{
			b.Fill = (Brush)c;
		}

		[SecuritySafeCritical]
		internal static void SetSelected<T0>(T0 b, bool c, char e, char f) where T0 : DependencyObject
		{
			// Sets the attached Selector.IsSelected property on the item.
			Selector.SetIsSelected(b, c);
		}

		[SecuritySafeCritical]
		internal static string TrimEndChars<T0>(T0 b, char[] c, char e, char f) where T0 : class
		{
			// Throws InvalidCastException if b is not a string; a null or empty c trims
			// whitespace.
			string result = ((string)(object)b).TrimEnd(c);
			return result;
		}

		[SecuritySafeCritical]
		internal static string GetNewLineString(char b, char c)
		{
			string result = Environment.NewLine;
			return result;
		}

		[SecuritySafeCritical]
		internal static System.Drawing.Imaging.PixelFormat GetPixelFormat<T0>(T0 b, short c, char e) where T0 : System.Drawing.Image
		{
			System.Drawing.Imaging.PixelFormat result = b.PixelFormat;
			return result;
		}

		[SecuritySafeCritical]
		internal static Visibility GetVisibility<T0>(T0 b, int c, int e) where T0 : UIElement
		{
			Visibility result = b.Visibility;
			return result;
		}

		[SecuritySafeCritical]
		internal static SolidColorBrush GetBlackBrush(short b, int c)
		{
			// Brushes.Black is a shared, frozen SolidColorBrush, so the cast always succeeds.
			Brush result = Brushes.Black;
			return result as SolidColorBrush;
		}
	}
}
