/*
 * Picks the window icon by operating system. Only on Windows XP is an icon decoded and returned;
 * every other system gets null.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace TelveBex.Tools
{
    public class IconManager
    {
        public static BitmapFrame GetIcon()
        {
            OSManager.OSType osType = OSManager.GetSystemVersion();

            switch (osType.OperatingSystem)
            {
                case OSManager.OS.WindowsXP:
                    {
                        // The URI is resolved relative to the application, so the .ico must ship
                        // as a resource, and only its first frame is returned.
                        IconBitmapDecoder ibd = new IconBitmapDecoder(new Uri("/Resources/Zensatec.ico", UriKind.RelativeOrAbsolute),
                            BitmapCreateOptions.None,
                            BitmapCacheOption.Default);
                        return ibd.Frames[0];
                    }
                default:
                    return null;
            }
        }
    }
}
