/*
 * Console output helpers (attach to the parent console, write a line or a formatted line), a
 * string format and emptiness check, and one serialization pass-through. Each makes one framework
 * call; the trailing key arguments of AddValue are ignored.
 */
namespace TelveBex.Tools
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;
    using System.Security;

    public static partial class ConsoleManager
    {
        [DllImport("kernel32.dll")]
        private static extern bool AttachConsole(int processId);

        /// <summary>
        /// Attaches to the console of the parent process (-1), so console writes show in the
        /// window the program was started from; it fails harmlessly when already attached.
        /// </summary>
        internal static void Show()
        {
            AttachConsole(-1);
        }

        internal static void WriteLineError(string message)
        {
            Console.Error.WriteLine(message);
        }

        internal static void WriteLineFormatted(string format, object arg0)
        {
            Console.WriteLine(format, arg0);
        }

        internal static string FormatString(string format, params object[] args)
        {
            return string.Format(format, args);
        }

        internal static bool IsNotNullOrEmptyString(string text)
        {
            return !string.IsNullOrEmpty(text);
        }

        [SecuritySafeCritical]
        internal static void AddValue<T0, T1, T2>(T2 info, T0 name, T1 value, int keyA, int keyB) where T0 : class where T2 : class
        {
            (info as SerializationInfo).AddValue(name as string, value);
        }
    }
}
