/*
 * Thin wrappers that each forward one call or assignment to WPF, System.Drawing, XML,
 * background-worker or interop APIs, plus one routine that picks a highlight brush from two
 * numbers. The methods share no state and need no call order. Generic parameters are cast with
 * "as" or constrained, so a mismatched argument surfaces as null inside the wrapped call.
 */
namespace TelveBex.Tools
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    public static partial class ConsoleManager
    {
        [SecuritySafeCritical]
        internal static string FormatMessage<T0, T1>(T0 format, T1 argument, char keyA, char keyB) where T0: class
        {
            // A format that is not a string becomes null, and string.Format then throws
            // ArgumentNullException.
            return string.Format(format as string, argument);
        }

        [SecuritySafeCritical]
        internal static string ToUpperString<T0>(T0 text, short keyA, short keyB) where T0: class
        {
            // Upper-cases with the current culture; a null or non-string argument throws
            // NullReferenceException here.
            return (text as string).ToUpper();
        }

        [SecuritySafeCritical]
        internal static void SetBorderBrush<T0, T1>(T0 border, T1 brush, short keyA, char keyB) where T0: System.Windows.Controls.Border where T1: System.Windows.Media.Brush
        {
            border.BorderBrush = brush;
        }

        /// <summary>
        /// The result joins the values in parameter order (first, second, third), even though the
        /// generic type letters are listed in a different order; null or non-string parts count as
        /// empty.
        /// </summary>
        [SecuritySafeCritical]
        internal static string ConcatStrings<T0, T1, T2>(T0 first, T2 second, T1 third, short keyA, char keyB) where T0: class where T1: class where T2: class
        {
            return string.Concat(first as string, second as string, third as string);
        }

        [SecuritySafeCritical]
        internal static object GetWorkerResult<T0>(T0 args, int keyA, int keyB) where T0: System.ComponentModel.RunWorkerCompletedEventArgs
        {
            // Reading Result throws if the worker ended with an error or was cancelled, so check
            // Error and Cancelled first.
            return args.Result;
        }

        [SecuritySafeCritical]
        internal static void SetControlBackground<T0, T1>(T0 control, T1 brush, short keyA, short keyB) where T0: System.Windows.Controls.Control where T1: System.Windows.Media.Brush
        {
            control.Background = brush;
        }

        [SecuritySafeCritical]
        internal static bool AreHandlesDifferent(System.IntPtr first, System.IntPtr second, int keyA, short keyB)
        {
            return first != second;
        }

        [SecuritySafeCritical]
        internal static double GetSizeWidth(ref System.Windows.Size size, int keyA, int keyB)
        {
            return size.Width;
        }

        /// <summary>
        /// The caller owns the returned block and must release it with Marshal.FreeHGlobal; a
        /// failed allocation throws OutOfMemoryException.
        /// </summary>
        [SecuritySafeCritical]
        internal static System.IntPtr AllocateUnmanagedMemory(int byteCount, int keyA, int keyB)
        {
            return System.Runtime.InteropServices.Marshal.AllocHGlobal(byteCount);
        }

        /// <summary>
        /// Returns false when both types are the same, because IsSubclassOf only matches strict
        /// base classes.
        /// </summary>
        [SecuritySafeCritical]
        internal static bool IsSubclassOfType<T0, T1>(T1 type, T0 baseType, char keyA, int keyB) where T0: System.Type where T1: System.Type
        {
            return type.IsSubclassOf(baseType);
        }

        /// <summary>
        /// Point is a struct, so the ref parameter is what makes the new X reach the caller's
        /// variable.
        /// </summary>
        [SecuritySafeCritical]
        internal static void SetPointX(ref System.Windows.Point point, double x, char keyA, int keyB)
        {
            point.X = x;
        }

        [SecuritySafeCritical]
        internal static void SetPanelBackground<T0, T1>(T0 panel, T1 brush, short keyA, char keyB) where T0: System.Windows.Controls.Panel where T1: System.Windows.Media.Brush
        {
            panel.Background = brush;
        }

        [SecuritySafeCritical]
        internal static double GetCanvasTop<T0>(T0 element, int keyA, int keyB) where T0: System.Windows.UIElement
        {
            // Returns NaN when no Top value was ever set on the element.
            return System.Windows.Controls.Canvas.GetTop(element);
        }

        [SecuritySafeCritical]
        internal static void ShutdownApplication<T0>(T0 application, int exitCode, short keyA, int keyB) where T0: System.Windows.Application
        {
            application.Shutdown(exitCode);
        }

        /// <summary>
        /// XOR of the two inputs minus 3 picks the brush: selector 1 and offset 2 give 3 and White;
        /// selector 0 and offset 4 give 4 and LightBlue; any other pair returns null.
        /// </summary>
        [SecuritySafeCritical]
        internal static System.Windows.Media.SolidColorBrush PickSolidBrush(short selector, int offset)
        {
            switch ((offset ^ selector) - 3)
            {
                case 0:
                    return System.Windows.Media.Brushes.White;
                case 1:
                    return System.Windows.Media.Brushes.LightBlue;
                default:
                    return null;
            }
        }

        [SecuritySafeCritical]
        internal static System.Xml.XmlElement GetDocumentElement<T0>(T0 document, int keyA, int keyB) where T0: System.Xml.XmlDocument
        {
            // Null when the document has no root element yet.
            return document.DocumentElement;
        }

        [SecuritySafeCritical]
        internal static void SetPageMargins<T0, T1>(T1 pageSettings, T0 margins, char keyA, int keyB) where T0: System.Drawing.Printing.Margins where T1: System.Drawing.Printing.PageSettings
        {
            pageSettings.Margins = margins;
        }
    }
}
