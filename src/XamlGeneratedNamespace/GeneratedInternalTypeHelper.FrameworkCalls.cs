/*
 * Thin static wrappers that each pass one call straight through to a WPF, cryptography,
 * networking, resource, serialization or web object and hand back its result unchanged. The
 * methods share no state and need no call order, and each generic constraint fixes the kind of
 * object a wrapper accepts. The trailing key arguments never affect the result. Failures surface
 * as whatever the wrapped framework member throws.
 */
namespace XamlGeneratedNamespace {
    
    
    /// <summary>
    /// GeneratedInternalTypeHelper
    /// </summary>
    public sealed partial class GeneratedInternalTypeHelper : System.Windows.Markup.InternalTypeHelper {

        [System.Security.SecuritySafeCritical]
        internal static System.Windows.Style GetElementStyle<T0>(T0 element, char key1, char key2) where T0 : System.Windows.FrameworkElement {
            return element.Style;
        }

        [System.Security.SecuritySafeCritical]
        internal static int GetKeySize<T0>(T0 algorithm, char key1, short key2) where T0 : System.Security.Cryptography.SymmetricAlgorithm {
            return algorithm.KeySize;
        }

        [System.Security.SecuritySafeCritical]
        internal static void SetElementStyle<T0, T1>(T0 element, T1 style, char key1, char key2) where T0 : System.Windows.FrameworkElement where T1 : System.Windows.Style {
            element.Style = style;
        }

        [System.Security.SecuritySafeCritical]
        internal static void SetKey<T0>(T0 algorithm, byte[] key, char key1, char key2) where T0 : System.Security.Cryptography.SymmetricAlgorithm {
            algorithm.Key = key;
        }

        [System.Security.SecuritySafeCritical]
        internal static System.Windows.Threading.Dispatcher GetCurrentDispatcher(int key1, char key2) {
            return System.Windows.Threading.Dispatcher.CurrentDispatcher;
        }

        [System.Security.SecuritySafeCritical]
        internal static void SetControlTemplate<T0, T1>(T0 control, T1 template, short key1, int key2) where T0 : System.Windows.Controls.Control where T1 : System.Windows.Controls.ControlTemplate {
            control.Template = template;
        }

        [System.Security.SecuritySafeCritical]
        internal static System.Drawing.Color ChooseColor(short key1, short key2) {
            return System.Drawing.Color.Black;
        }

        [System.Security.SecuritySafeCritical]
        internal static bool TryParseInt<T0>(T0 text, ref int result, int key1, int key2) where T0 : class {
            return int.TryParse((string)(object)text, out result);
        }

        [System.Security.SecuritySafeCritical]
        internal static void ConnectUdp<T0, T1>(T0 client, T1 endPoint, short key1, int key2) where T0 : System.Net.Sockets.UdpClient where T1 : System.Net.IPEndPoint {
            client.Connect(endPoint);
        }

        [System.Security.SecuritySafeCritical]
        internal static int GetReceiveTimeout<T0>(T0 socket, int key1, short key2) where T0 : System.Net.Sockets.Socket {
            return socket.ReceiveTimeout;
        }

        [System.Security.SecuritySafeCritical]
        internal static System.Net.IPAddress GetAddress<T0>(T0 endPoint, int key1, int key2) where T0 : System.Net.IPEndPoint {
            return endPoint.Address;
        }

        [System.Security.SecuritySafeCritical]
        internal static byte[] GetAddressBytes<T0>(T0 address, char key1, int key2) where T0 : System.Net.IPAddress {
            return address.GetAddressBytes();
        }

        [System.Security.SecuritySafeCritical]
        internal static void WriteObject<T0, T1, T2>(T2 serializer, T0 stream, T1 graph, char key1, int key2) where T0 : System.IO.Stream where T2 : System.Runtime.Serialization.XmlObjectSerializer {
            serializer.WriteObject(stream, graph);
        }

        [System.Security.SecuritySafeCritical]
        internal static object GetResourceObject<T0, T1, T2>(T1 resourceManager, T0 name, T2 culture, short key1, char key2) where T0 : class where T1 : System.Resources.ResourceManager where T2 : System.Globalization.CultureInfo {
            return resourceManager.GetObject((string)(object)name, culture);
        }

        [System.Security.SecuritySafeCritical]
        internal static System.Net.WebResponse GetWebResponse<T0>(T0 request, int key1, char key2) where T0 : System.Net.WebRequest {
            return request.GetResponse();
        }

        [System.Security.SecuritySafeCritical]
        internal static void SetWriteTimeout<T0>(T0 stream, int timeout, char key1, short key2) where T0 : System.IO.Stream {
            stream.WriteTimeout = timeout;
        }

        [System.Security.SecuritySafeCritical]
        internal static System.Net.NetworkInformation.IPInterfaceProperties GetIPProperties<T0>(T0 networkInterface, int key1, int key2) where T0 : System.Net.NetworkInformation.NetworkInterface {
            return networkInterface.GetIPProperties();
        }
    }
}
