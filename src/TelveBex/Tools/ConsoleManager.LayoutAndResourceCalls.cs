/*
 * Thin static wrappers that read layout and control values, do decimal arithmetic, load embedded
 * resources, and set tooltips or dialog extensions. They also clone images and signal or wait on
 * thread events. Each method forwards its arguments to a single framework call. The only method
 * that branches is SelectMinOrMax.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Security;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TelveBex.Tools
{
	public static partial class ConsoleManager
	{
		[SecuritySafeCritical]
		internal static double GetRectTop(ref Rect rect, char key, int salt)
		{
			return rect.Top;
		}

		[SecuritySafeCritical]
		internal static int GetMarginLeft<T0>(T0 margins, char key, char salt) where T0 : Margins
		{
			return margins.Left;
		}

		[SecuritySafeCritical]
		internal static double GetRangeValue<T0>(T0 range, char key, short salt) where T0 : RangeBase
		{
			return range.Value;
		}

		/// <summary>
		/// Both arguments are cast to string, so passing a non-string object throws
		/// InvalidCastException. The search starts at startIndex, and the method returns -1 when
		/// there is no match.
		/// </summary>
		[SecuritySafeCritical]
		internal static int IndexOfString<T0, T1>(T1 text, T0 value, int startIndex, char key, int salt) where T0 : class
			where T1 : class
		{
			return ((string)(object)text).IndexOf((string)(object)value, startIndex);
		}

		/// <summary>
		/// Returns null when the assembly has no resource with this name, so callers must check the
		/// result before reading.
		/// </summary>
		[SecuritySafeCritical]
		internal static Stream LoadManifestResource<T0, T1>(T0 assembly, T1 name, int key, int salt) where T0 : Assembly
			where T1 : class
		{
			return assembly.GetManifestResourceStream((string)(object)name);
		}

		[SecuritySafeCritical]
		internal static Icon GetWarningIcon(char key, char salt)
		{
			return SystemIcons.Exclamation;
		}

		[SecuritySafeCritical]
		internal static UIElementCollection GetChildren<T0>(T0 panel, int key, int salt) where T0 : Panel
		{
			return panel.Children;
		}

		/// <summary>
		/// Truncation goes toward zero, so 2.7 becomes 2 and -2.7 becomes -2.
		/// </summary>
		[SecuritySafeCritical]
		internal static decimal TruncateDecimal(decimal value, short key, short salt)
		{
			return Math.Truncate(value);
		}

		[SecuritySafeCritical]
		internal static decimal MultiplyDecimal(decimal left, decimal right, short key, short salt)
		{
			return left * right;
		}

		[SecuritySafeCritical]
		internal static void SetToolTip<T0, T1>(T1 element, T0 toolTip, int key, int salt) where T1 : FrameworkElement
		{
			element.ToolTip = toolTip;
		}

		/// <summary>
		/// The operation is chosen by key XOR salt. A result of 82 gives the minimum, 83 gives the
		/// maximum, and any other value returns the fixed constant below.
		/// </summary>
		[SecuritySafeCritical]
		internal static double SelectMinOrMax(double first, double second, char key, short salt)
		{
			int selector = (key ^ salt) - 82;
			if (selector == 0)
			{
				return Math.Min(first, second);
			}
			if (selector == 1)
			{
				return Math.Max(first, second);
			}
			return 0.3664103880518811;
		}

		[SecuritySafeCritical]
		internal static int GetCount<T0>(T0 collection, char key, short salt) where T0 : UIElementCollection
		{
			return collection.Count;
		}

		[SecuritySafeCritical]
		internal static bool SignalHandle<T0>(T0 handle, short key, char salt) where T0 : EventWaitHandle
		{
			return handle.Set();
		}

		/// <summary>
		/// Returns false if the timeout passes without a signal. A timeout of -1 waits
		/// indefinitely.
		/// </summary>
		[SecuritySafeCritical]
		internal static bool WaitForHandle<T0>(T0 handle, int millisecondsTimeout, int key, char salt) where T0 : WaitHandle
		{
			return handle.WaitOne(millisecondsTimeout);
		}

		/// <summary>
		/// An index outside 0 to Count-1 throws.
		/// </summary>
		[SecuritySafeCritical]
		internal static UIElement GetElementAt<T0>(T0 collection, int index, short key, char salt) where T0 : UIElementCollection
		{
			return collection[index];
		}

		[SecuritySafeCritical]
		internal static void SetDefaultExtension<T0, T1>(T1 dialog, T0 extension, char key, short salt) where T0 : class
			where T1 : Microsoft.Win32.FileDialog
		{
			dialog.DefaultExt = (string)(object)extension;
		}

		/// <summary>
		/// Clone returns object, so callers must cast the result back to an Image type.
		/// </summary>
		[SecuritySafeCritical]
		internal static object CloneImage<T0>(T0 image, short key, char salt) where T0 : System.Drawing.Image
		{
			return image.Clone();
		}
	}
}
