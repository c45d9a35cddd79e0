/*
 * One cell of the editable dot grid: its position and size on the drawing surface and its dot
 * state (true set, false clear, null for cells that cannot be drawn). The nested CellValues holds
 * a main-window function's type and two description rows. The static helpers each pass one call
 * through to the framework and ignore their trailing key arguments.
 */
using System;
using System.Security;
using System.Threading;
using System.Windows;

namespace TelveBex.Views
{
    public class Cell
    {
        public Point Pos;
        public Size Size;
        public bool? Set = false;

        public struct CellValues
        {
            public MainWindowFunctionType Type;
            public string DescriptionRow1;
            public string DescriptionRow2;
        }

        [SecuritySafeCritical]
        internal static string Concat<T0, T1>(T0 first, T1 second, int key1, int key2) where T0 : class where T1 : class
        {
            return string.Concat(first as string, second as string);
        }

        [SecuritySafeCritical]
        internal static string Format<T0, T1, T2>(T0 format, T1 arg0, T2 arg1, char key1, int key2) where T0 : class
        {
            return string.Format(format as string, arg0, arg1);
        }

        [SecuritySafeCritical]
        internal static int ExchangeValue(ref int location, int value, int key1, char key2)
        {
            return Interlocked.Exchange(ref location, value);
        }

        [SecuritySafeCritical]
        internal static void CopyArray<T0, T1>(T0 source, long sourceIndex, T1 destination, long destinationIndex, long length, int key1, char key2) where T0 : class where T1 : class
        {
            Array.Copy(source as Array, sourceIndex, destination as Array, destinationIndex, length);
        }
    }
}
