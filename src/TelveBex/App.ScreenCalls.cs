/*
 * Static App helpers used by the screens that read WPF event, template and layout values, set
 * cancel, dialog and menu flags, take a monitor lock, parse and format text, read file versions,
 * log to the console, choose a colour and stop the Windows Forms loops. None of them keeps state,
 * and each hands back exactly what the wrapped member or library call returns. Text-like arguments
 * are cast with `as`, so a non-string value reaches the library as null. Calls may come in any
 * order, but a lock taken through EnterLock remains with the calling thread until it releases it.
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
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        [SecuritySafeCritical]
        internal static double GetVerticalDelta<T0>(T0 args, int key1, int key2) where T0 : DragDeltaEventArgs
        {
            return args.VerticalChange;
        }

        /// <summary>
        /// Only a string format takes effect, because any other object becomes null and selects
        /// "G". For example, 0.25f formatted with "0.0" gives "0.3" in a culture that uses a dot.
        /// </summary>
        [SecuritySafeCritical]
        internal static string FormatValue<T0>(ref float value, T0 format, short key1, short key2) where T0 : class
        {
            return value.ToString(format as string);
        }

        /// <summary>
        /// Pass lockTaken as false; it turns true only when the lock is held, which tells a finally
        /// block whether Monitor.Exit is needed.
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

        /// <summary>
        /// Setting Cancel to true asks the raiser of the event, such as a closing window, to
        /// abandon the pending operation.
        /// </summary>
        [SecuritySafeCritical]
        internal static void SetCancel<T0>(T0 args, bool cancel, short key1, short key2) where T0 : CancelEventArgs
        {
            args.Cancel = cancel;
        }

        /// <summary>
        /// (key2 XOR key1) equal to 83 maps to case 0 and LightGray, 84 maps to White, and anything
        /// else returns default(Color), which has IsEmpty true.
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

        /// <summary>
        /// A message that is not a string turns into null, and Console.WriteLine then writes an
        /// empty line.
        /// </summary>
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
        /// The path goes through `as string`, so a non-string becomes null, while a path to a
        /// missing file throws FileNotFoundException.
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

        /// <summary>
        /// The GridLength may be Auto, pixel or star sized; a "2*" column gives Value 2 with IsStar
        /// true.
        /// </summary>
        [SecuritySafeCritical]
        internal static GridLength GetColumnWidth<T0>(T0 column, char key1, char key2) where T0 : ColumnDefinition
        {
            return column.Width;
        }

        /// <summary>
        /// Accepts only whole numbers from -128 to 127. Text such as "abc" throws FormatException,
        /// and null throws ArgumentNullException.
        /// </summary>
        [SecuritySafeCritical]
        internal static sbyte ParseSByte<T0>(T0 text, int key1, int key2) where T0 : class
        {
            return sbyte.Parse(text as string);
        }
    }
}
