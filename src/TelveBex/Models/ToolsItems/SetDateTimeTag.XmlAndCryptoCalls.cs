/*
 * Thin static wrappers that each forward a single call to the .NET Framework: building XML and
 * LINQ to XML nodes, reading streams, deriving key bytes and creating symmetric encryptors,
 * listing serial ports and manifest resources, reading image resolution, making colours, creating
 * dynamic conversion binders and parsing XAML. Each method returns the library result unchanged,
 * and the extra numeric or char arguments do not affect that result.
 */
using System;
using System.Xml;
using System.IO;

namespace TelveBex.Models.ToolsItems
{
    public partial class SetDateTimeTag : ToolTag
    {

        [System.Security.SecuritySafeCritical]
        internal static System.Xml.XmlDeclaration BuildXmlDeclaration<T0, T1, T2, T3>(T3 document, T1 version, T2 encoding, T0 standalone, int tag, short key) where T0 : class where T1 : class where T2 : class where T3 : System.Xml.XmlDocument
        {
            // The library only accepts version "1.0", and standalone must be null, empty, "yes" or
            // "no"; other values throw ArgumentException.
            return document.CreateXmlDeclaration(version as string, encoding as string, standalone as string);
        }

        [System.Security.SecuritySafeCritical]
        internal static System.Xml.XmlElement CreateXmlElement<T0, T1>(T1 document, T0 name, short key, int tag) where T0 : class where T1 : System.Xml.XmlDocument
        {
            // The element belongs to the document but is not part of its tree until the caller
            // appends it.
            return document.CreateElement(name as string);
        }

        [System.Security.SecuritySafeCritical]
        internal static System.Runtime.CompilerServices.CallSiteBinder CreateConvertBinder<T0, T1>(Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags flags, T0 type, T1 context, short key, int tag) where T0 : System.Type where T1 : System.Type
        {
            // The binder converts a dynamic value to the given type, implicitly or explicitly
            // depending on flags.
            return Microsoft.CSharp.RuntimeBinder.Binder.Convert(flags, type, context);
        }

        [System.Security.SecuritySafeCritical]
        internal static float GetImageVerticalResolution<T0>(T0 image, int tag, short key) where T0 : System.Drawing.Image
        {
            // The value is in dots per inch.
            return image.VerticalResolution;
        }

        [System.Security.SecuritySafeCritical]
        internal static System.Text.Encoding GetDefaultEncoding(short key, short tag)
        {
            // On .NET Framework this is the system's ANSI code page.
            return System.Text.Encoding.Default;
        }

        [System.Security.SecuritySafeCritical]
        internal static string[] GetSerialPortNames(int key, int tag)
        {
            // The list can be empty, and its order is not guaranteed.
            return System.IO.Ports.SerialPort.GetPortNames();
        }

        [System.Security.SecuritySafeCritical]
        internal static System.AppDomain GetCurrentAppDomain(short key, int tag)
        {
            return System.AppDomain.CurrentDomain;
        }

        [System.Security.SecuritySafeCritical]
        internal static int ReadStreamBytes<T0>(T0 stream, byte[] buffer, int offset, int count, short key, int tag) where T0 : System.IO.Stream
        {
            // Read may return fewer than count bytes, and returns 0 only at end of stream, so
            // callers must loop to fill the buffer.
            return stream.Read(buffer, offset, count);
        }

        [System.Security.SecuritySafeCritical]
        internal static string[] GetResourceNames<T0>(T0 assembly, char key, int tag) where T0 : System.Reflection.Assembly
        {
            // Names are the full manifest names, usually namespace-qualified.
            return assembly.GetManifestResourceNames();
        }

        [System.Security.SecuritySafeCritical]
        internal static byte[] GetDerivedBytes<T0>(T0 deriveBytes, int count, int tag, char key) where T0 : System.Security.Cryptography.DeriveBytes
        {
            // Each call continues the derived sequence, so requesting 32 bytes and then 16 gives
            // the next 16 bytes rather than a repeat.
            return deriveBytes.GetBytes(count);
        }

        [System.Security.SecuritySafeCritical]
        internal static byte[] GetInitializationVector<T0>(T0 algorithm, char key, char tag) where T0 : System.Security.Cryptography.SymmetricAlgorithm
        {
            // If no IV has been set, reading it generates a random one.
            return algorithm.IV;
        }

        [System.Security.SecuritySafeCritical]
        internal static System.Security.Cryptography.ICryptoTransform CreateEncryptorTransform<T0>(T0 algorithm, byte[] keyBytes, byte[] iv, char key, short tag) where T0 : System.Security.Cryptography.SymmetricAlgorithm
        {
            // The key length must be valid for the algorithm, for example 32 bytes for AES-256.
            return algorithm.CreateEncryptor(keyBytes, iv);
        }

        [System.Security.SecuritySafeCritical]
        internal static byte[] IntToBytes(int value, char key, int tag)
        {
            // The byte order follows the machine, so on little-endian x86 the value 1 becomes
            // {1,0,0,0}.
            return System.BitConverter.GetBytes(value);
        }

        [System.Security.SecuritySafeCritical]
        internal static void AddContent<T0, T1>(T1 container, T0 content, int tag, char key) where T1 : System.Xml.Linq.XContainer
        {
            // A node that already has a parent is cloned, a string becomes text, and null is
            // ignored.
            container.Add(content);
        }

        [System.Security.SecuritySafeCritical]
        internal static System.Drawing.Color CreateColorFromArgb(int red, int green, int blue, char key, short tag)
        {
            // Alpha is always 255, and each channel must be 0 to 255, so (255,0,0) is opaque red.
            return System.Drawing.Color.FromArgb(red, green, blue);
        }

        [System.Security.SecuritySafeCritical]
        internal static object ParseXamlObject<T0>(T0 xaml, char key, short tag) where T0 : class
        {
            // Malformed markup throws XamlParseException.
            return System.Windows.Markup.XamlReader.Parse(xaml as string);
        }
    }
}
