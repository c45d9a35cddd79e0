/*
 * Static helpers for a file's length, cursors loaded from the application's resources or its
 * cursors folder, and re-enabling the main window when a dialog closes. Each makes one framework
 * call and returns its result; the trailing key arguments of GetFileLength are ignored.
 */
using System;
using System.IO;
using System.Security;
using System.Windows;
using System.Windows.Input;

namespace TelveBex
{
    public partial class App
    {
        [SecuritySafeCritical]
        internal static long GetFileLength<T0>(T0 info, int key1, int key2) where T0 : class
        {
            // Throws FileNotFoundException when the file does not exist.
            return (info as FileInfo).Length;
        }

        internal static Cursor GetCursor(string resourcePath)
        {
            // resourcePath is relative to the application's resources, e.g. a .cur file built as
            // a Resource.
            return new Cursor(Application.GetResourceStream(new Uri(resourcePath, UriKind.Relative)).Stream);
        }

        internal static string GetCursorsDir()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cursors");
        }

        internal static void EnableMainUI(object args, bool enable)
        {
            Application.Current.MainWindow.IsEnabled = enable;
        }
    }
}
