/*
 * Static helpers on App that let the screen code read WPF drag distances, control templates,
 * column widths and left-button state, set cancel, dialog and menu check flags, take a monitor
 * lock, parse and format text, read a file's version, write console lines, pick a colour and end
 * the Windows Forms message loops. Each method stands alone and keeps no state, returning the
 * wrapped property or library result unchanged. Text inputs arrive as class-typed values and are
 * converted with `as`, so anything that is not a string becomes null. The one ordering rule is the
 * lock: once EnterLock succeeds, the calling thread owns it until it releases it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Security;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Win32;

namespace TelveBex
{
    public partial class App : Application
    {
        /// <summary>
        /// Gives the vertical distance the Thumb reports for this drag event, in device-independent
        /// units, with positive values pointing downward.
        /// </summary>
        [SecuritySafeCritical]
        internal static double GetVerticalDelta<T0>(T0 args, int key1, int key2) where T0 : DragDeltaEventArgs
        {
            return args.VerticalChange;
        }

        /// <summary>
        /// A format that is not a string becomes null, and float.ToString(null) uses the general
        /// "G" format, so 1.5f gives "1.5".
        /// </summary>
        [SecuritySafeCritical]
        internal static string FormatValue<T0>(ref float value, T0 format, short key1, short key2) where T0 : class
        {
            return value.ToString(format as string);
        }

        /// <summary>
        /// lockTaken must be false on entry and becomes true once the calling thread owns the lock.
        /// The caller must then release it with Monitor.Exit, checking the flag first.
        /// </summary>
        [SecuritySafeCritical]
        internal static void EnterLock<T0>(T0 lockObject, ref bool lockTaken, int key1, int key2)
        {
            Monitor.Enter(lockObject, ref lockTaken);
        }

        [SecuritySafeCritical]
        internal static double GetHorizontalDelta<T0>(T0 args, char key1, char key2) where T0 : DragDeltaEventArgs
        {
            return args.HorizontalChange;
        }

        [SecuritySafeCritical]
        internal static ControlTemplate GetTemplate<T0>(T0 control, char key1, int key2) where T0 : Control
        {
            return control.Template;
        }

        [SecuritySafeCritical]
        internal static void SetCancel<T0>(T0 args, bool cancel, short key1, short key2) where T0 : CancelEventArgs
        {
            args.Cancel = cancel;
        }

        /// <summary>
        /// Chooses by (key2 XOR key1) minus 83: an XOR of 83 gives LightGray, 84 gives White, and
        /// any other value gives the empty default Color. For example, key1 'A' (65) with key2 18
        /// XORs to 83, so the result is LightGray.
        /// </summary>
        [SecuritySafeCritical]
        internal static Color GetDefaultColor(char key1, int key2)
        {
            switch ((key2 ^ key1) - 83)
            {
                case 0:
                    return Color.LightGray;
                case 1:
                    return Color.White;
                default:
                    return default(Color);
            }
        }

        [SecuritySafeCritical]
        internal static void WriteMessage<T0>(T0 message, short key1, short key2) where T0 : class
        {
            Console.WriteLine(message as string);
        }

        [SecuritySafeCritical]
        internal static void SetRestoreDirectory<T0>(T0 dialog, bool restoreDirectory, char key1, int key2) where T0 : FileDialog
        {
            dialog.RestoreDirectory = restoreDirectory;
        }

        [SecuritySafeCritical]
        internal static void SetIsChecked<T0>(T0 menuItem, bool isChecked, int key1, int key2) where T0 : MenuItem
        {
            menuItem.IsChecked = isChecked;
        }

        /// <summary>
        /// Tells every Windows Forms message loop to stop and close its forms, then returns to the
        /// caller.
        /// </summary>
        [SecuritySafeCritical]
        internal static void ExitApplication(short key1, short key2)
        {
            System.Windows.Forms.Application.Exit();
        }

        [SecuritySafeCritical]
        internal static string GetTypeFullName<T0>(T0 type, int key1, char key2) where T0 : Type
        {
            return type.FullName;
        }

        [SecuritySafeCritical]
        internal static MouseButtonState GetLeftButtonState<T0>(T0 args, short key1, short key2) where T0 : MouseEventArgs
        {
            return args.LeftButton;
        }

        /// <summary>
        /// A missing file raises FileNotFoundException, and a name that is not a string arrives as
        /// null.
        /// </summary>
        [SecuritySafeCritical]
        internal static FileVersionInfo GetFileVersion<T0>(T0 fileName, short key1, int key2) where T0 : class
        {
            return FileVersionInfo.GetVersionInfo(fileName as string);
        }

        [SecuritySafeCritical]
        internal static bool ParseBool<T0>(T0 text, int key1, short key2) where T0 : class
        {
            return bool.Parse(text as string);
        }

        [SecuritySafeCritical]
        internal static GridLength GetColumnWidth<T0>(T0 column, char key1, char key2) where T0 : ColumnDefinition
        {
            return column.Width;
        }

        /// <summary>
        /// Parses with the current culture, and values outside -128..127, such as "200", throw
        /// OverflowException.
        /// </summary>
        [SecuritySafeCritical]
        internal static sbyte ParseSByte<T0>(T0 text, int key1, int key2) where T0 : class
        {
            return sbyte.Parse(text as string);
        }
    }
}
