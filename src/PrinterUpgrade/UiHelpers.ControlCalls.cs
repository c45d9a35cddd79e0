/*
 * Thin static wrappers that each forward one property or call to a WPF control, XML node, network
 * properties, file, parser or the clipboard, and return its result unchanged. The trailing char,
 * short and int parameters are never read. Generic parameters constrained only to class are cast
 * to string, so any other type fails with InvalidCastException.
 */
using global::System;
using global::System.Collections;
using global::System.IO;
using global::System.Net.NetworkInformation;
using global::System.Security;
using global::System.Windows;
using global::System.Windows.Controls;
using global::System.Windows.Controls.Primitives;
using global::System.Xml;

namespace PrinterUpgrade
{
	internal sealed partial class UiHelpers
	{
		[SecuritySafeCritical]
		internal static string GetDomainName<T>(T properties, int unused1, short unused2) where T : IPGlobalProperties
		{
			return properties.DomainName;
		}

		[SecuritySafeCritical]
		internal static double GetMinimum<T>(T range, char unused1, int unused2) where T : RangeBase
		{
			return range.Minimum;
		}

		[SecuritySafeCritical]
		internal static double GetMaximum<T>(T range, int unused1, int unused2) where T : RangeBase
		{
			return range.Maximum;
		}

		[SecuritySafeCritical]
		internal static void SetFocusable<T>(T element, bool focusable, char unused1, short unused2) where T : UIElement
		{
			element.Focusable = focusable;
		}

		[SecuritySafeCritical]
		internal static IEnumerator GetItemEnumerator<T>(T collection, short unused1, int unused2) where T : UIElementCollection
		{
			return collection.GetEnumerator();
		}

		/// <summary>
		/// Index and count must lie within the collection, or RemoveRange throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		[SecuritySafeCritical]
		internal static void RemoveItemRange<T>(T collection, int index, int count, char unused1, int unused2) where T : UIElementCollection
		{
			collection.RemoveRange(index, count);
		}

		[SecuritySafeCritical]
		internal static void SelectText<T>(T textBox, int start, int length, char unused1, int unused2) where T : TextBox
		{
			textBox.Select(start, length);
		}

		/// <summary>
		/// Setting -1 clears the selection.
		/// </summary>
		[SecuritySafeCritical]
		internal static void SetSelectedIndex<T>(T selector, int index, short unused1, short unused2) where T : Selector
		{
			selector.SelectedIndex = index;
		}

		[SecuritySafeCritical]
		internal static string GetNodeText<T>(T node, char unused1, int unused2) where T : XmlNode
		{
			return node.OuterXml;
		}

		/// <summary>
		/// Creates the file if it does not exist and otherwise writes at its end; the caller owns
		/// the returned writer and must dispose it to flush and release the file.
		/// </summary>
		[SecuritySafeCritical]
		internal static StreamWriter OpenAppendWriter<T>(T path, short unused1, int unused2) where T : class
		{
			return File.AppendText((string)(object)path);
		}

		/// <summary>
		/// Accepts only 0 to 255, so "256" throws OverflowException and non-numeric text throws
		/// FormatException.
		/// </summary>
		[SecuritySafeCritical]
		internal static byte ParseByte<T>(T text, char unused1, short unused2) where T : class
		{
			return byte.Parse((string)(object)text);
		}

		/// <summary>
		/// The text must hold exactly one character, so "ab" throws FormatException.
		/// </summary>
		[SecuritySafeCritical]
		internal static char ParseChar<T>(T text, int unused1, char unused2) where T : class
		{
			return char.Parse((string)(object)text);
		}

		/// <summary>
		/// Value-type arguments are boxed separately, so two of them never compare equal, while two
		/// nulls return true.
		/// </summary>
		[SecuritySafeCritical]
		internal static bool IsSameReference<TRight, TLeft>(TLeft left, TRight right, int unused1, char unused2)
		{
			return object.ReferenceEquals(left, right);
		}

		/// <summary>
		/// Rect is a struct, so it is passed by ref to change the caller's value rather than a
		/// copy.
		/// </summary>
		[SecuritySafeCritical]
		internal static void SetRectLocation(ref Rect rect, Point location, char unused1, short unused2)
		{
			rect.Location = location;
		}

		[SecuritySafeCritical]
		internal static GridLength CreateGridLength(char unused1, int unused2)
		{
			return GridLength.Auto;
		}

		[SecuritySafeCritical]
		internal static global::System.Drawing.Brush GetWhiteBrush(char unused1, int unused2)
		{
			return global::System.Drawing.Brushes.White;
		}

		/// <summary>
		/// WPF clipboard calls need an STA thread; the format string names the clipboard format the
		/// data is stored under.
		/// </summary>
		[SecuritySafeCritical]
		internal static void SetClipboardData<TFormat, TData>(TFormat format, TData data, short unused1, int unused2) where TFormat : class
		{
			Clipboard.SetData((string)(object)format, data);
		}
	}
}
