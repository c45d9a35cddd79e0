/*
 * Wraps single framework calls for WPF controls, Windows Forms dialogs, unmanaged memory and the
 * registry in static helpers that forward their arguments and return the framework result
 * unchanged. The helpers share no state and need no call order. Generic parameters constrained to
 * a framework base type let callers pass derived controls, images or dialogs without casting. Each
 * helper is marked SecuritySafeCritical, so transparent code may call it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Microsoft.Win32;

namespace XamlGeneratedNamespace
{
    /// <summary>
    /// GeneratedInternalTypeHelper
    /// </summary>
    public sealed partial class GeneratedInternalTypeHelper : InternalTypeHelper
    {
        [SecuritySafeCritical]
        internal static void SetContent<T0, T1>(T0 control, T1 content, int key1, short key2) where T0 : ContentControl
        {
            control.Content = content;
        }

        [SecuritySafeCritical]
        internal static System.Drawing.Icon GetQuestionIcon(int key1, char key2)
        {
            return SystemIcons.Question;
        }

        [SecuritySafeCritical]
        internal static bool AreReferencesDifferent<T0, T1>(T1 first, T0 second, short key1, char key2) where T0 : class where T1 : class
        {
            // Both arguments are cast to string, so this compares text, not references: two
            // separate strings with the same characters give false. One null gives true, and a
            // non-string argument throws InvalidCastException.
            return (string)(object)first != (string)(object)second;
        }

        [SecuritySafeCritical]
        internal static void FreeGlobalMemory(nint pointer, char key1, int key2)
        {
            // The pointer must come from Marshal.AllocHGlobal and must not be used after this
            // call.
            Marshal.FreeHGlobal(pointer);
        }

        [SecuritySafeCritical]
        internal static void CopyToBuffer(nint source, byte[] destination, int startIndex, int length, short key1, char key2)
        {
            // With a 10-byte destination, startIndex 8 and length 4 the call throws, because the
            // copy would run past the end of the array.
            Marshal.Copy(source, destination, startIndex, length);
        }

        [SecuritySafeCritical]
        internal static unsafe void* GetPointer(ref IntPtr handle, short key1, char key2)
        {
            // The returned pointer stays valid only while the memory behind the handle is still
            // allocated.
            return handle.ToPointer();
        }

        [SecuritySafeCritical]
        internal static int GetImageHeight<T0>(T0 image, short key1, char key2) where T0 : System.Drawing.Image
        {
            return image.Height;
        }

        [SecuritySafeCritical]
        internal static IEqualityComparer GetStructuralComparer(short key1, int key2)
        {
            // Arrays are compared element by element, so two separate int arrays holding 1 and 2
            // count as equal.
            return StructuralComparisons.StructuralEqualityComparer;
        }

        [SecuritySafeCritical]
        internal static ColumnDefinitionCollection GetColumnDefinitions<T0>(T0 grid, char key1, int key2) where T0 : Grid
        {
            return grid.ColumnDefinitions;
        }

        [SecuritySafeCritical]
        internal static void SetZIndex<T0>(T0 element, int zIndex, short key1, int key2) where T0 : UIElement
        {
            // The attached value changes drawing order only inside a Panel parent, where a higher
            // value is drawn on top.
            Panel.SetZIndex((UIElement)element, zIndex);
        }

        [SecuritySafeCritical]
        internal static double GetActualHeight<T0>(T0 element, int key1, short key2) where T0 : FrameworkElement
        {
            // ActualHeight reads 0 until the element has been through a layout pass.
            return element.ActualHeight;
        }

        [SecuritySafeCritical]
        internal static double GetActualHeightWithDefault<T0>(T0 element, short key1, short key2) where T0 : FrameworkElement
        {
            // Returns the same value as GetActualHeight.
            return element.ActualHeight;
        }

        [SecuritySafeCritical]
        internal static object ReadRegistryValue<T0, T1, T2>(T2 keyName, T1 valueName, T0 defaultValue, char key1, short key2) where T1 : class where T2 : class
        {
            // Both names are cast to string. The call returns null when the key is missing and
            // defaultValue when only the value name is missing.
            return Microsoft.Win32.Registry.GetValue((string)(object)keyName, (string)(object)valueName, (object)defaultValue);
        }

        [SecuritySafeCritical]
        internal static SolidColorBrush GetRedBrush(int key1, short key2)
        {
            return (SolidColorBrush)System.Windows.Media.Brushes.Red;
        }

        [SecuritySafeCritical]
        internal static void SetPrintDocument<T0, T1>(T1 dialog, T0 document, int key1, char key2) where T0 : PrintDocument where T1 : System.Windows.Forms.PrintPreviewDialog
        {
            dialog.Document = document;
        }

        [SecuritySafeCritical]
        internal static void ClearClipboard(short key1, int key2)
        {
            // The WPF clipboard must be used from an STA thread.
            System.Windows.Clipboard.Clear();
        }

        [SecuritySafeCritical]
        internal static System.Windows.Forms.DialogResult ShowDialogResult<T0>(T0 dialog, short key1, char key2) where T0 : System.Windows.Forms.CommonDialog
        {
            // Blocks until the user closes the dialog.
            return dialog.ShowDialog();
        }
    }
}
