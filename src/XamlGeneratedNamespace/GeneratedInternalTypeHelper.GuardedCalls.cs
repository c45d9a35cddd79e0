/*
 * Wraps single framework calls behind a numeric check: reading a network adapter's type or an
 * address, setting AutoFlush on a stream writer or flushing a text writer, reading an element's
 * cursor or the wait cursor, starting drag-and-drop, hit testing and rounding. Each method runs
 * its call only when the XOR of two of its integer arguments equals a fixed constant; otherwise it
 * does nothing or returns a default. The methods share no state.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Security;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
namespace XamlGeneratedNamespace {
    public sealed partial class GeneratedInternalTypeHelper : InternalTypeHelper {
        [SecuritySafeCritical]
        internal static void RunStateMachine(char value, short value0) {
            // Writes an empty line only when value0 XOR value is 66; for example, 'A' (65) with 3
            // gives 66.
            if ((value0 ^ value) - 66 == 0) {
                Console.WriteLine();
            }
        }
        [SecuritySafeCritical]
        internal static NetworkInterfaceType GetInterfaceType<T0>(T0 value, int value0, int value1) where T0 : NetworkInterface {
            if ((value1 ^ value0) - 106 == 0) {
                return value.NetworkInterfaceType;
            }
            // On a failed check the adapter is never read and the enum's zero value comes back.
            return (NetworkInterfaceType)0;
        }
        [SecuritySafeCritical]
        internal static IPAddress GetIPAddress<T0>(T0 value, short value0, int value1) where T0 : IPAddressInformation {
            object result = null;
            if ((value1 ^ value0) - 64 == 0) {
                result = value.Address;
            }
            // The as cast yields null whenever the check fails.
            return result as IPAddress;
        }
        [SecuritySafeCritical]
        internal static void ConfigureWriter<T0>(T0 value, bool value0, int value1, char value2) where T0 : StreamWriter {
            if ((value2 ^ value1) - 11 == 0) {
                // Other argument pairs leave AutoFlush unchanged.
                value.AutoFlush = value0;
            }
        }
        [SecuritySafeCritical]
        internal static void FlushWriter<T0>(T0 value, int value0, short value1) where T0 : TextWriter {
            if ((value1 ^ value0) - 95 == 0) {
                // Flush runs only for pairs whose XOR is 95; otherwise buffered text stays in the
                // writer.
                value.Flush();
            }
        }
        [SecuritySafeCritical]
        internal static Cursor GetElementCursor<T0>(T0 value, int value0, short value1) where T0 : FrameworkElement {
            object result = null;
            if ((value1 ^ value0) - 28 == 0) {
                result = value.Cursor;
            }
            // Casting a null result gives null, so callers get no cursor on a failed check.
            return (Cursor)result;
        }
        [SecuritySafeCritical]
        internal static Cursor GetWaitCursor(short value, char value0) {
            object result = null;
            if ((value ^ value0) - 21 == 0) {
                result = Cursors.Wait;
            }
            return result as Cursor;
        }
        [SecuritySafeCritical]
        internal static DragDropEffects StartDragDrop<T0, T1>(T1 value, T0 value0, DragDropEffects value1, short value2, short value3) where T1 : DependencyObject {
            DragDropEffects result = DragDropEffects.None;
            if ((value2 ^ value3) - 18 == 0) {
                // DoDragDrop returns only once the drag ends, giving the effect the drop target
                // chose; a failed check returns None without starting a drag.
                result = DragDrop.DoDragDrop(value, value0, value1);
            }
            return result;
        }
        [SecuritySafeCritical]
        internal static IInputElement HitTestElement<T0>(T0 value, Point value0, int value1, short value2) where T0 : UIElement {
            object result = null;
            if ((value2 ^ value1) - 28 == 0) {
                // The point is taken relative to the element; a miss or a failed check gives null.
                result = value.InputHitTest(value0);
            }
            return (IInputElement)result;
        }
        [SecuritySafeCritical]
        internal static double RoundValue(double value, int value0, short value1, int value2) {
            if ((value2 ^ value1) - 30 == 0) {
                // Math.Round rounds midpoints to even by default, so 2.5 with zero digits gives 2;
                // digits outside 0 to 15 throw ArgumentOutOfRangeException.
                return Math.Round(value, value0);
            }
            // A failed check returns this fixed constant instead of anything derived from value.
            return 0.2164456302778738;
        }
        /// <summary>
        /// Plain holder of a code and text; nothing in these helpers reads or writes it.
        /// </summary>
        internal sealed class HelperState {
            internal int StateCode;
            internal string StatusText;
            internal HelperState() {
            }
        }
    }
}
