/*
 * Static helpers each forward to one runtime call (reflection, WPF binding and resources, timers,
 * files, interlocked exchange, unmanaged memory, math) and return its result unchanged. They keep
 * no state between calls, so call order does not matter. Only AddTime reads its extra arguments,
 * where key and unit choose the date unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Net.Sockets;
using System.Windows;
using System.Diagnostics;
using System.IO;
using System.Timers;
using System.Windows.Controls;
using System.Windows.Ink;


using System.Reflection;
using System.Windows.Threading;
namespace TelveBex.Models.ToolsItems
{
	public partial class SetDateTimeTag : ToolTag
	{
		/// <summary>
		/// Both fields are static readonly, so only a field initializer or static constructor of
		/// this type can assign them.
		/// </summary>
		private static readonly System.Array sharedArray;
		private static readonly object syncLock;

		[System.Security.SecuritySafeCritical]
		internal static System.Reflection.MethodBase GetFrameMethod<T0>(T0 frame, int selector, char check) where T0 : System.Diagnostics.StackFrame
		{
			return frame.GetMethod();
		}

		[System.Security.SecuritySafeCritical]
		internal static System.Type GetReflectedType<T0>(T0 member, char check, int selector) where T0 : System.Reflection.MemberInfo
		{
			// ReflectedType is the type the member was obtained through, so an inherited member
			// reports the derived type rather than its declaring type.
			return member.ReflectedType;
		}

		[System.Security.SecuritySafeCritical]
		internal static object GetOriginalSource<T0>(T0 args, short selector, int check) where T0 : System.Windows.RoutedEventArgs
		{
			// OriginalSource is the element first hit, which can be an inner template part instead
			// of the element reported as Source.
			return args.OriginalSource;
		}

		[System.Security.SecuritySafeCritical]
		internal static string GetName<T0>(T0 member, int selector, char check) where T0 : System.Reflection.MemberInfo
		{
			return member.Name;
		}

		[System.Security.SecuritySafeCritical]
		internal static void SetItemsSource<T0, T1>(T0 control, T1 source, short selector, short check) where T0 : System.Windows.Controls.ItemsControl where T1 : System.Collections.IEnumerable
		{
			// Throws InvalidOperationException if items were already added directly to the
			// control's Items collection.
			control.ItemsSource = source;
		}

		[System.Security.SecuritySafeCritical]
		internal static double GetScreenWidthRatio(char check, int selector)
		{
			// Returns the primary screen width in device-independent units, not a ratio.
			return System.Windows.SystemParameters.PrimaryScreenWidth;
		}

		[System.Security.SecuritySafeCritical]
		internal static void MoveFile<T0, T1>(T0 source, T1 destination, short selector, int check) where T0 : class where T1 : class
		{
			// Both arguments are cast to string, so a non-string argument throws
			// InvalidCastException. File.Move throws IOException if the destination already
			// exists.
			System.IO.File.Move((string)(object)source, (string)(object)destination);
		}

		[System.Security.SecuritySafeCritical]
		internal static int CompareExchangeValue(ref int location, int value, int comparand, char selector, char check)
		{
			// Returns the value location held before the call and writes value only if that equals
			// comparand. For example, location 3, comparand 3 and value 7 return 3 and leave 7 in
			// location.
			return System.Threading.Interlocked.CompareExchange(ref location, value, comparand);
		}

		[System.Security.SecuritySafeCritical]
		internal static System.Windows.Media.Color CreateColorFromRgb(byte red, byte green, byte blue, char selector, short check)
		{
			// Alpha is fixed at 255, so the color is always opaque.
			return System.Windows.Media.Color.FromRgb(red, green, blue);
		}

		[System.Security.SecuritySafeCritical]
		internal static void UnprotectMemory(byte[] data, System.Security.Cryptography.MemoryProtectionScope scope, char selector, short check)
		{
			// Decrypts in place. The length of data must be a multiple of 16, and scope must match
			// the scope used to protect it.
			System.Security.Cryptography.ProtectedMemory.Unprotect(data, scope);
		}

		[System.Security.SecuritySafeCritical]
		internal static System.DateTime AddTime(ref System.DateTime time, double amount, short unit, char key)
		{
			// Key XOR unit minus 45 picks the unit. Key ',' (44) with unit 1 gives 45, which
			// becomes 0, so seconds are added. Key '-' (45) with unit 3 gives 46, which becomes 1,
			// so days are added.
			switch ((key ^ unit) - 45)
			{
				case 0:
					return time.AddSeconds(amount);
				case 1:
					return time.AddDays(amount);
				default:
					// Any other combination returns DateTime.MinValue. The time argument itself is
					// not modified.
					return default(System.DateTime);
			}
		}

		[System.Security.SecuritySafeCritical]
		internal static bool RectContainsPoint(ref System.Windows.Rect rect, System.Windows.Point point, int selector, char check)
		{
			// A point on an edge counts as inside, and an empty rect contains nothing.
			return rect.Contains(point);
		}

		[System.Security.SecuritySafeCritical]
		internal static void SetTimerInterval<T0>(T0 timer, double interval, char selector, short check) where T0 : System.Timers.Timer
		{
			// The interval is in milliseconds and must be above zero. Setting it while the timer
			// runs restarts the countdown.
			timer.Interval = interval;
		}

		[System.Security.SecuritySafeCritical]
		internal static object FindResourceByKey<T0, T1>(T0 element, T1 key, short selector, short check) where T0 : System.Windows.FrameworkElement
		{
			// Searches the element and its ancestors, then application and theme resources. A
			// missing key throws ResourceReferenceKeyNotFoundException.
			return element.FindResource((object)key);
		}

		[System.Security.SecuritySafeCritical]
		internal static void SetSelectedValue<T0, T1>(T1 selectorControl, T0 value, short selector, char check) where T1 : System.Windows.Controls.Primitives.Selector
		{
			// The value is matched against each item's SelectedValuePath, and no match clears the
			// selection.
			selectorControl.SelectedValue = (object)value;
		}

		[System.Security.SecuritySafeCritical]
		internal static System.IntPtr AllocateUnmanagedMemory(int size, short selector, char check)
		{
			// The block must be freed with Marshal.FreeCoTaskMem. An allocation failure throws
			// OutOfMemoryException.
			return System.Runtime.InteropServices.Marshal.AllocCoTaskMem(size);
		}

		[System.Security.SecuritySafeCritical]
		internal static bool ArePixelFormatsDifferent(System.Windows.Media.PixelFormat first, System.Windows.Media.PixelFormat second, char selector, short check)
		{
			return first != second;
		}

		[System.Security.SecuritySafeCritical]
		internal static double PowerOf(double value, double exponent, int selector, char check)
		{
			// Returns 1 for exponent 0 and NaN for a negative value with a fractional exponent,
			// such as Pow(-8, 1.0/3).
			return System.Math.Pow(value, exponent);
		}
	}
}
