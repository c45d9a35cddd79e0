/*
 * The Windows calls that the logger makes: the executable's path.
 */
namespace PrinterUpgrade
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    internal static class Win32
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        internal static extern uint GetModuleFileName(IntPtr hModule, StringBuilder lpFilename, int nSize);

        internal sealed class OSVersionInfo
        {
        }
    }
}
