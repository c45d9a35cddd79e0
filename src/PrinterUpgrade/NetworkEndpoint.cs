/*
 * Pairs a host name string with an IPAddress in two public fields, after a static setup hook runs.
 */
using TelveBex.Models.ToolsItems;
using System.Net;
using System.Security;

namespace PrinterUpgrade {
    internal sealed class NetworkEndpoint {
        [SecuritySafeCritical]
        static NetworkEndpoint() {
            SetDateTimeTag.InitializeResolverHook();
        }

        public string HostName;

        public IPAddress Address;
    }
}
