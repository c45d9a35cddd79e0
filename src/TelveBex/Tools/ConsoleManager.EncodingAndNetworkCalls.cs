/*
 * Each method passes its argument to a single framework member and returns that member's result
 * unchanged, covering text font style, encodings by name, an interface's DNS and multicast
 * addresses, address family, pinging, stream flushing, folder listings and dialog file names. No
 * state is shared, so the methods can be called in any order; a typical ping path is SendPing
 * followed by GetPingStatus on the returned reply.
 */
namespace TelveBex.Tools
{
    using System.IO;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Security;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;

    public static partial class ConsoleManager
    {
        [SecuritySafeCritical]
        internal static FontStyle GetFontStyle<T0>(T0 textBlock, int key1, short key2) where T0 : TextBlock
        {
            return textBlock.FontStyle;
        }

        [SecuritySafeCritical]
        internal static Encoding CreateEncoding<T0>(T0 name, short key1, short key2) where T0 : class
        {
            // The argument must be a string at run time; any other reference type fails the cast
            // with InvalidCastException before the encoding lookup runs.
            return Encoding.GetEncoding((string)(object)name);
        }

        [SecuritySafeCritical]
        internal static IPAddressCollection GetDnsAddresses<T0>(T0 properties, short key1, int key2) where T0 : IPInterfaceProperties
        {
            return properties.DnsAddresses;
        }

        [SecuritySafeCritical]
        internal static MulticastIPAddressInformationCollection GetMulticastAddresses<T0>(T0 properties, short key1, int key2) where T0 : IPInterfaceProperties
        {
            return properties.MulticastAddresses;
        }

        [SecuritySafeCritical]
        internal static AddressFamily GetAddressFamily<T0>(T0 address, int key1, int key2) where T0 : IPAddress
        {
            return address.AddressFamily;
        }

        [SecuritySafeCritical]
        internal static PingReply SendPing<T0, T1>(T1 ping, T0 address, int key1, int key2) where T0 : IPAddress where T1 : Ping
        {
            // Send blocks the calling thread until a reply arrives or the default timeout passes;
            // a timeout comes back as a reply whose status reports it, not as an exception.
            return ping.Send(address);
        }

        [SecuritySafeCritical]
        internal static IPStatus GetPingStatus<T0>(T0 reply, int key1, int key2) where T0 : PingReply
        {
            return reply.Status;
        }

        [SecuritySafeCritical]
        internal static void FlushStream<T0>(T0 stream, char key1, char key2) where T0 : Stream
        {
            stream.Flush();
        }

        [SecuritySafeCritical]
        internal static string[] GetFilePaths<T0>(T0 path, char key1, int key2) where T0 : class
        {
            // Lists only the files directly inside the folder, not those in its subfolders.
            return Directory.GetFiles((string)(object)path);
        }

        [SecuritySafeCritical]
        internal static void SetFileName<T0, T1>(T1 dialog, T0 fileName, char key1, short key2) where T0 : class where T1 : Microsoft.Win32.FileDialog
        {
            dialog.FileName = (string)(object)fileName;
        }

        /// <summary>
        /// All three counters start at zero, since the constructor assigns nothing.
        /// </summary>
        internal sealed class Counters
        {
            internal int FirstCount;
            internal int SecondCount;
            internal int ThirdCount;

            internal Counters()
            {
            }
        }
    }
}
