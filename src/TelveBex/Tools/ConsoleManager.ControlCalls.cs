/*
 * Thin static wrappers that each read or set one property, or make one call, on a WPF control,
 * event argument, file-system object, pixel format, colour or unmanaged pointer, and hand back the
 * result. The methods share no state and need no call order. Generic constraints fix which object
 * type each wrapper accepts.
 */
namespace TelveBex.Tools
{
	using System;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using System.Security;

	public static partial class ConsoleManager
	{
		[SecuritySafeCritical]
		internal static bool IsMessageLoopRunning(
			char key1, char key2)
		{
			// True only while the calling thread runs a Windows Forms message loop.
			bool isRdy = Application.MessageLoop;
			return isRdy;
		}

		[SecuritySafeCritical]
		internal static object GetSelectedValue<T0>(
			T0 selector, int key1, char key2) where T0 : System.Windows.Controls.Primitives.Selector
		{
			object value = selector.SelectedValue;
			return value;
		}

		[SecuritySafeCritical]
		internal static int GetTextCursorIndex<T0>(
			T0 textBox, short key1, int key2) where T0 : System.Windows.Controls.TextBox
		{
			int integer = textBox.CaretIndex;
			return integer;
		}

		[SecuritySafeCritical]
		internal static object GetEventSource<T0>(
			T0 eventArgs, int key1, int key2) where T0 : System.Windows.RoutedEventArgs
		{
			object source = eventArgs.Source;
			return source;
		}

		[SecuritySafeCritical]
		internal static System.Windows.IInputElement GetFocusedElement<T0>(
			T0 scope, char key1, char key2) where T0 : System.Windows.DependencyObject
		{
			// Returns the logical focus inside the given focus scope, which can differ from
			// keyboard focus, or null when nothing in that scope has focus.
			System.Windows.IInputElement inputElement = System.Windows.Input.FocusManager.GetFocusedElement(scope);
			return inputElement;
		}

		[SecuritySafeCritical]
		internal static void SetSelectionLength<T0>(
			T0 textBox, int length, int key1, char key2) where T0 : System.Windows.Controls.TextBox
		{
			textBox.SelectionLength = length;
		}

		[SecuritySafeCritical]
		internal static bool TryMoveFocus<T0, T1>(
			T0 element, T1 request, char key1, short key2) where T0 : System.Windows.UIElement
			where T1 : System.Windows.Input.TraversalRequest
		{
			// False when no element in the requested traversal direction can take focus.
			bool boolean = element.MoveFocus(request);
			return boolean;
		}

		[SecuritySafeCritical]
		internal static void CancelDataObjectCommand<T0>(
			T0 eventArgs, char key1, char key2) where T0 : System.Windows.DataObjectEventArgs
		{
			// Stops the paste or drag operation that raised this event.
			eventArgs.CancelCommand();
		}

		[SecuritySafeCritical]
		internal static System.DateTime GetLastWriteTime<T0>(
			T0 fileInfo, char key1, char key2) where T0 : System.IO.FileSystemInfo
		{
			DateTime dateTime = fileInfo.LastWriteTime;
			return dateTime;
		}

		[SecuritySafeCritical]
		internal static string TrimAsString<T0>(T0 text, int key1, char key2) where T0 : class
		{
			// Throws InvalidCastException when the argument is not a string; a null argument
			// passes the cast, but Trim then throws NullReferenceException.
			string string3 = ((string)(object)text).Trim();
			return string3;
		}

		[SecuritySafeCritical]
		internal static System.Windows.Threading.Dispatcher GetDispatcher<T0>(
			T0 dispatcherObject, char key1, int key2) where T0 : System.Windows.Threading.DispatcherObject
		{
			System.Windows.Threading.Dispatcher dispatcher = dispatcherObject.Dispatcher;
			return dispatcher;
		}

		[SecuritySafeCritical]
		internal static int GetBitsPerPixel(
			ref System.Windows.Media.PixelFormat pixelFormat, short key1, char key2)
		{
			// For example, Pbgra32 gives 32.
			int integer = pixelFormat.BitsPerPixel;
			return integer;
		}

		[SecuritySafeCritical]
		internal static System.Windows.Int32Rect GetEmptyRect(
			char key1, char key2)
		{
			// Empty has zero X, Y, width and height, so IsEmpty is true.
			System.Windows.Int32Rect int32Rect = System.Windows.Int32Rect.Empty;
			return int32Rect;
		}

		[SecuritySafeCritical]
		internal static byte GetRedComponent(
			ref System.Drawing.Color color, char key1, short key2)
		{
			// The red channel is 0 to 255; for example, Color.Red gives 255.
			byte b1 = color.R;
			return b1;
		}

		[SecuritySafeCritical]
		internal static void FreeUnmanagedMemory(IntPtr memory, int key1, int key2)
		{
			// The pointer must come from the COM task allocator and must not be used or freed
			// again afterwards; IntPtr.Zero is ignored.
			System.Runtime.InteropServices.Marshal.FreeCoTaskMem(memory);
		}
	}
}
