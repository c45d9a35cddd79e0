/*
 * Each method forwards exactly one call or property access to a WPF, Windows Forms, file, regex or
 * threading API and returns that result unchanged. The methods hold no state and need no call
 * order. Generic constraints fix the kind of object each method accepts, and text arguments typed
 * only as class are cast with "as string" before use.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Security;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;

namespace Helpers
{
    internal sealed partial class WpfHelpers
    {
        /// <summary>
        /// Reset puts the handle into the non-signaled state, so later waits on it block until
        /// something sets it again.
        /// </summary>
        [SecuritySafeCritical]
        internal static bool ResetWaitHandle<T0>(T0 handle, int guard1, char guard2) where T0 : EventWaitHandle
        {
            return handle.Reset();
        }

        [SecuritySafeCritical]
        internal static Stream GetBaseStream<T0>(T0 reader, short guard1, int guard2) where T0 : BinaryReader
        {
            return reader.BaseStream;
        }

        /// <summary>
        /// ReadBytes returns fewer than count bytes when the stream ends first, so callers must
        /// check the array length.
        /// </summary>
        [SecuritySafeCritical]
        internal static byte[] ReadBinaryBytes<T0>(T0 reader, int count, char guard1, char guard2) where T0 : BinaryReader
        {
            return reader.ReadBytes(count);
        }

        /// <summary>
        /// A non-string argument becomes null through "as string", and Regex.Split then throws
        /// ArgumentNullException.
        /// </summary>
        [SecuritySafeCritical]
        internal static string[] SplitByRegex<T0, T1>(T1 input, T0 pattern, int guard1, char guard2) where T0 : class where T1 : class
        {
            return Regex.Split(input as string, pattern as string);
        }

        [SecuritySafeCritical]
        internal static void SetElementTag<T0, T1>(T0 element, T1 tag, short guard1, short guard2) where T0 : FrameworkElement
        {
            element.Tag = tag;
        }

        [SecuritySafeCritical]
        internal static SolidColorBrush GetLightBlueBrush(short guard1, short guard2)
        {
            return Brushes.LightBlue;
        }

        [SecuritySafeCritical]
        internal static void RefreshLayout<T0>(T0 element, char guard1, int guard2) where T0 : UIElement
        {
            element.UpdateLayout();
        }

        /// <summary>
        /// Point is a struct, so it is taken by ref; without ref only a copy would change.
        /// </summary>
        [SecuritySafeCritical]
        internal static void SetPointX(ref Point point, double x, int guard1, int guard2)
        {
            point.X = x;
        }

        [SecuritySafeCritical]
        internal static string GetComboBoxText<T0>(T0 comboBox, int guard1, int guard2) where T0 : ComboBox
        {
            return comboBox.Text;
        }

        /// <summary>
        /// This reports whether the calling thread runs a Windows Forms message loop, not a WPF
        /// dispatcher.
        /// </summary>
        [SecuritySafeCritical]
        internal static bool IsMessageLoopRunning(char guard1, short guard2)
        {
            return System.Windows.Forms.Application.MessageLoop;
        }

        /// <summary>
        /// The width is in device-independent units, not raw pixels.
        /// </summary>
        [SecuritySafeCritical]
        internal static double GetPrimaryScreenWidth(int guard1, short guard2)
        {
            return SystemParameters.PrimaryScreenWidth;
        }

        /// <summary>
        /// The whole file is loaded into memory at once.
        /// </summary>
        [SecuritySafeCritical]
        internal static byte[] ReadFileBytes<T0>(T0 path, short guard1, char guard2) where T0 : class
        {
            return File.ReadAllBytes(path as string);
        }

        /// <summary>
        /// ulong.Parse throws for text it cannot read, and "-1" or "18446744073709551616" overflow
        /// the 0 to 18446744073709551615 range.
        /// </summary>
        [SecuritySafeCritical]
        internal static ulong ParseUlong<T0>(T0 text, short guard1, int guard2) where T0 : class
        {
            return ulong.Parse(text as string);
        }

        [SecuritySafeCritical]
        internal static void SetCancelFlag<T0>(T0 args, bool cancel, int guard1, char guard2) where T0 : CancelEventArgs
        {
            args.Cancel = cancel;
        }

        /// <summary>
        /// FromHwnd returns null when no HwndSource owns the handle.
        /// </summary>
        [SecuritySafeCritical]
        internal static HwndSource GetHwndSource(IntPtr handle, short guard1, char guard2)
        {
            return HwndSource.FromHwnd(handle);
        }

        /// <summary>
        /// RunWorkerAsync throws InvalidOperationException if the worker is already busy.
        /// </summary>
        [SecuritySafeCritical]
        internal static void StartWorker<T0>(T0 worker, short guard1, short guard2) where T0 : BackgroundWorker
        {
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// IsSelected is an attached property, so it can be set on any dependency object.
        /// </summary>
        [SecuritySafeCritical]
        internal static void ApplyItemSelected<T0>(T0 item, bool selected, short guard1, char guard2) where T0 : DependencyObject
        {
            Selector.SetIsSelected(item, selected);
        }

        [SecuritySafeCritical]
        internal static void ApplyVerticalAlignment<T0>(T0 element, VerticalAlignment alignment, char guard1, int guard2) where T0 : FrameworkElement
        {
            element.VerticalAlignment = alignment;
        }
    }
}
