/*
 * Tells which Windows version the program runs on, from the version number the framework reports.
 * The OS values are in release order, so callers may compare them as numbers.
 */
using System;

namespace TelveBex.Tools
{
    public static class OSManager
    {
        public enum OS
        {
            Unknown = 0,
            Windows2000 = 1,
            WindowsXP = 2,
            WindowsServer2003 = 3,
            WindowsVista = 4,
            Windows7 = 5,
            Windows8 = 6,
            Windows81 = 7,
            Windows10 = 8
        }

        public class OSType
        {
            public OS OperatingSystem { get; set; }
        }

        public static OSType GetSystemVersion()
        {
            OperatingSystem os = Environment.OSVersion;
            Version v = os.Version;
            OS result = OS.Unknown;

            if (os.Platform == PlatformID.Win32NT)
            {
                if (v.Major == 5)
                    result = v.Minor == 0 ? OS.Windows2000 : (v.Minor == 1 ? OS.WindowsXP : OS.WindowsServer2003);
                else if (v.Major == 6)
                    result = v.Minor == 0 ? OS.WindowsVista : (v.Minor == 1 ? OS.Windows7 : (v.Minor == 2 ? OS.Windows8 : OS.Windows81));
                else if (v.Major >= 10)
                    result = OS.Windows10;
            }
            return new OSType { OperatingSystem = result };
        }
    }
}
