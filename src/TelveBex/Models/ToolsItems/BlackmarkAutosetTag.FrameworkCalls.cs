/*
 * Each static helper wraps one framework call, such as reading key or list state, parsing numbers,
 * checking enum values, writing bytes to a file, reading bitmap, font, layout and time values, or
 * putting a picture on the clipboard. The helpers share no state and need no call order, and each
 * returns or applies the framework's result directly.
 */
using System;
using System.Drawing.Text;
using System.IO;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TelveBex.Models.ToolsItems
{
    public partial class BlackmarkAutosetTag : ToolTag
    {
        [SecuritySafeCritical]
        internal static int CountItems<T0>(T0 view, char salt1, char salt2) where T0 : CollectionView
        {
            return view.Count;
        }

        [SecuritySafeCritical]
        internal static bool IsKeyPressed(Key key, short salt1, int salt2)
        {
            return Keyboard.IsKeyDown(key);
        }

        [SecuritySafeCritical]
        internal static void SaveBytesToFile<T0>(T0 path, byte[] data, int salt1, char salt2) where T0 : class
        {
            // The generic path is cast to string, so any other runtime type throws
            // InvalidCastException; an existing file is overwritten.
            File.WriteAllBytes((string)(object)path, data);
        }

        [SecuritySafeCritical]
        internal static bool IsEnumValueDefined<T0, T1>(T1 enumType, T0 value, char salt1, int salt2) where T1 : Type
        {
            // Enum.IsDefined throws when the value's type does not match the enum or its
            // underlying type.
            return Enum.IsDefined(enumType, value);
        }

        [SecuritySafeCritical]
        internal static long ParseLong<T0>(T0 text, int salt1, int salt2) where T0 : class
        {
            // Throws on null, malformed or out-of-range text rather than returning a fallback
            // value.
            return long.Parse((string)(object)text);
        }

        [SecuritySafeCritical]
        internal static ulong ParseULong<T0>(T0 text, char salt1, short salt2) where T0 : class
        {
            // A leading minus sign on a non-zero number such as "-1" fails here because ulong has
            // no negative range.
            return ulong.Parse((string)(object)text);
        }

        [SecuritySafeCritical]
        internal static bool ArePointsDifferent(System.Windows.Point first, System.Windows.Point second, char salt1, int salt2)
        {
            // Points differ when either X or Y differs exactly, with no tolerance.
            return first != second;
        }

        [SecuritySafeCritical]
        internal static void SetRectWidth(ref System.Windows.Rect rect, double width, short salt1, char salt2)
        {
            // Rect is a struct, so the ref parameter makes this change reach the caller's copy; a
            // negative width throws.
            rect.Width = width;
        }

        [SecuritySafeCritical]
        internal static KeyboardDevice GetKeyboardDevice<T0>(T0 args, int salt1, short salt2) where T0 : KeyboardEventArgs
        {
            return args.KeyboardDevice;
        }

        [SecuritySafeCritical]
        internal static void SetDisplayMemberPath<T0, T1>(T1 control, T0 path, int salt1, char salt2) where T0 : class where T1 : ItemsControl
        {
            control.DisplayMemberPath = (string)(object)path;
        }

        [SecuritySafeCritical]
        internal static PixelFormat GetBgra32PixelFormat(short salt1, short salt2)
        {
            return PixelFormats.Bgra32;
        }

        [SecuritySafeCritical]
        internal static int GetPixelWidth<T0>(T0 bitmap, int salt1, char salt2) where T0 : BitmapSource
        {
            return bitmap.PixelWidth;
        }

        [SecuritySafeCritical]
        internal static DependencyObject GetVisualChild<T0>(T0 parent, int index, int salt1, short salt2) where T0 : DependencyObject
        {
            // An index outside the parent's visual child count throws.
            return VisualTreeHelper.GetChild(parent, index);
        }

        [SecuritySafeCritical]
        internal static System.Drawing.FontFamily[] GetFontFamilies<T0>(T0 collection, short salt1, char salt2) where T0 : FontCollection
        {
            return collection.Families;
        }

        [SecuritySafeCritical]
        internal static double GetTotalSeconds(ref TimeSpan span, int salt1, char salt2)
        {
            // A fractional result keeps sub-second parts; for example, 1 minute 30.5 seconds gives
            // 90.5.
            return span.TotalSeconds;
        }

        [SecuritySafeCritical]
        internal static void SetClipboardImage<T0>(T0 image, char salt1, int salt2) where T0 : BitmapSource
        {
            System.Windows.Clipboard.SetImage(image);
        }
    }
}
