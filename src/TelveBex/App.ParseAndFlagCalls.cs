/*
 * Static pass-through helpers that each make a single framework call: parsing text into integers,
 * reading keyboard modifiers and list selections, setting event and metadata flags, comparing
 * values, reflection field access, console redirection, bit-field writes and XML appends. The
 * helpers share no state and need no call order.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;

namespace TelveBex
{
    /// <summary>
    ///     Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        internal static ushort ParseUInt16Value<T0>(T0 text, int token1, char token2) where T0 : class
        {
            // The text argument is cast to string, so any other reference type throws
            // InvalidCastException; out-of-range text such as "65536" or "-1" throws
            // OverflowException.
            return ushort.Parse((string)(object)text);
        }

        internal static uint ParseUInt32Value<T0>(T0 text, char token1, char token2) where T0 : class
        {
            return uint.Parse((string)(object)text);
        }

        internal static ModifierKeys GetCurrentModifierKeys(char token1, short token2)
        {
            return Keyboard.Modifiers;
        }

        internal static void SetEventHandled<T0>(T0 args, bool handled, short token1, char token2) where T0 : RoutedEventArgs
        {
            args.Handled = handled;
        }

        internal static object GetSelectedItem<T0>(T0 selector, int token1, int token2) where T0 : Selector
        {
            return selector.SelectedItem;
        }

        internal static bool IsBeforeDate(DateTime first, DateTime second, int token1, short token2)
        {
            // DateTime comparison uses ticks alone and ignores Kind, so local and UTC values are
            // not converted before comparing.
            return first < second;
        }

        internal static void SetBindsTwoWayByDefault<T0>(T0 metadata, bool value, int token1, char token2) where T0 : FrameworkPropertyMetadata
        {
            metadata.BindsTwoWayByDefault = value;
        }

        internal static Color GetAlertColor(int token1, int token2)
        {
            return Colors.OrangeRed;
        }

        internal static BitmapSizeOptions CreateEmptyBitmapSizeOptions(char token1, char token2)
        {
            return BitmapSizeOptions.FromEmptyOptions();
        }

        internal static FieldInfo GetFieldByName<T0, T1>(T0 type, T1 name, BindingFlags flags, char token1, char token2) where T0 : Type where T1 : class
        {
            // Returns null when no field matches both the name and the binding flags.
            return type.GetField((string)(object)name, flags);
        }

        internal static void SetFieldValue<T0, T1, T2>(T1 field, T2 target, T0 value, char token1, short token2) where T1 : FieldInfo
        {
            // Target is passed as object, so a value-type target is boxed and the write lands on
            // that copy.
            field.SetValue(target, value);
        }

        internal static void SetConsoleOutput<T0>(T0 writer, char token1, short token2) where T0 : TextWriter
        {
            Console.SetOut(writer);
        }

        internal static bool TryParseByte<T0>(T0 text, ref byte result, int token1, int token2) where T0 : class
        {
            // On failure result becomes 0 and false is returned; "256" fails because byte holds 0
            // to 255.
            return byte.TryParse((string)(object)text, out result);
        }

        internal static int GetMaxValue(int first, int second, char token1, char token2)
        {
            // For (3, 7) this returns 7; equal arguments return that value.
            return Math.Max(first, second);
        }

        /// <summary>
        /// BitVector32 is a struct, so the ref parameter is what lets the section write reach the
        /// caller's vector.
        /// </summary>
        internal static void SetBitVectorSection(ref BitVector32 vector, BitVector32.Section section, int value, short token1, char token2)
        {
            vector[section] = value;
        }

        internal static XmlNode AppendXmlChild<T0, T1>(T0 parent, T1 child, char token1, short token2) where T0 : XmlNode where T1 : XmlNode
        {
            // A child that is already in a tree is moved rather than copied, and the appended node
            // is returned.
            return parent.AppendChild(child);
        }
    }
}
