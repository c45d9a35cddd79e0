/*
 * Each static method forwards one call to a WPF, registry, file system, System.Drawing,
 * BitConverter or Convert member and returns its result unchanged. The methods share no state and
 * need no call order. Exceptions and null results come straight from the wrapped call.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;

namespace PrinterUpgrade
{
    internal sealed partial class UiHelpers
    {
        [SecuritySafeCritical]
        internal static void SetBorderBackground<T0, T1>(T0 border, T1 brush, char keyA, char keyB) where T0 : Border where T1 : Brush
        {
            border.Background = brush;
        }

        [SecuritySafeCritical]
        internal static BitVector32.Section CreateBitSection(short maxValue, short keyA, char keyB)
        {
            // The section gets just enough bits to hold 0 through maxValue, so a maxValue of 7
            // takes 3 bits.
            return BitVector32.CreateSection(maxValue);
        }

        [SecuritySafeCritical]
        internal static DateTime ToUtcTime(ref DateTime value, int keyA, char keyB)
        {
            // A DateTime whose Kind is Utc comes back unchanged, while Local and Unspecified
            // values are both converted as local time.
            return value.ToUniversalTime();
        }

        [SecuritySafeCritical]
        internal static bool GetBitVectorFlag(ref BitVector32 vector, int bit, char keyA, char keyB)
        {
            // The int indexer treats bit as a mask, not a position, so passing 5 is true only when
            // bits 0 and 2 are both set.
            return vector[bit];
        }

        [SecuritySafeCritical]
        internal static void SetMenuPlacementTarget<T0, T1>(T0 menu, T1 target, short keyA, int keyB) where T0 : ContextMenu where T1 : UIElement
        {
            menu.PlacementTarget = target;
        }

        [SecuritySafeCritical]
        internal static void SaveRegistryValue<T0, T1, T2>(T2 keyName, T1 valueName, T0 value, RegistryValueKind kind, short keyA, char keyB) where T1 : class where T2 : class
        {
            // The generic names are cast through object to string, so a non-string argument fails
            // at run time, and keyName must begin with a registry root such as HKEY_CURRENT_USER.
            Registry.SetValue((string)(object)keyName, (string)(object)valueName, value, kind);
        }

        [SecuritySafeCritical]
        internal static string ConcatStrings<T0, T1>(T1 first, T0 second, int keyA, int keyB) where T0 : class where T1 : class
        {
            // string.Concat treats null as empty, so "ab" and null give "ab".
            return string.Concat((string)(object)first, (string)(object)second);
        }

        [SecuritySafeCritical]
        internal static void SetWindowTransparency<T0>(T0 window, bool allowsTransparency, char keyA, char keyB) where T0 : Window
        {
            // WPF accepts this only before the window is first shown.
            window.AllowsTransparency = allowsTransparency;
        }

        [SecuritySafeCritical]
        internal static HwndSource GetHwndSource(IntPtr handle, char keyA, int keyB)
        {
            return HwndSource.FromHwnd(handle);
        }

        [SecuritySafeCritical]
        internal static void SetFrameContinue<T0>(T0 frame, bool value, char keyA, int keyB) where T0 : DispatcherFrame
        {
            // Setting false lets the Dispatcher.PushFrame loop running this frame return once
            // current work finishes.
            frame.Continue = value;
        }

        [SecuritySafeCritical]
        internal static string[] GetDirectoryFiles<T0, T1>(T0 path, T1 searchPattern, SearchOption option, short keyA, char keyB) where T0 : class where T1 : class
        {
            return Directory.GetFiles((string)(object)path, (string)(object)searchPattern, option);
        }

        [SecuritySafeCritical]
        internal static int GetPixelFormatBits(System.Drawing.Imaging.PixelFormat format, char keyA, short keyB)
        {
            return System.Drawing.Image.GetPixelFormatSize(format);
        }

        [SecuritySafeCritical]
        internal static int ReadInt32(byte[] buffer, int offset, char keyA, int keyB)
        {
            // Four bytes from offset are read in the machine's byte order, so 01 00 00 00 yields 1
            // on little-endian hardware.
            return BitConverter.ToInt32(buffer, offset);
        }

        [SecuritySafeCritical]
        internal static System.Drawing.Image LoadImageFromStream<T0>(T0 stream, char keyA, short keyB) where T0 : Stream
        {
            // GDI+ needs the stream to stay open for as long as the image is used.
            return System.Drawing.Image.FromStream(stream);
        }

        [SecuritySafeCritical]
        internal static int ConvertCharToInt(char value, char keyA, char keyB)
        {
            // The result is the UTF-16 code unit, so 'A' gives 65.
            return Convert.ToInt32(value);
        }

        [SecuritySafeCritical]
        internal static PresentationSource GetPresentationSource<T0>(T0 visual, int keyA, char keyB) where T0 : Visual
        {
            return PresentationSource.FromVisual(visual);
        }

        [SecuritySafeCritical]
        internal static IntPtr AddIntPtrOffset(IntPtr pointer, int offset, int keyA, int keyB)
        {
            // The offset is added in bytes without scaling, so 0x1000 plus 8 gives 0x1008.
            return pointer + offset;
        }
    }
}
