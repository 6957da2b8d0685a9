using System.Net;
using System.Net.Sockets;
using Common.Linq;

namespace Common.Network {
    public static class DnsUtils {
        /// <seealso>http://stackoverflow.com/questions/804456/how-can-i-force-an-httpwebrequest-to-time-out-in-c-sharp</seealso>
        public static IPAddress GetIPv4Address(string hostNameOrAddress, int waitTimeInMilliseconds) {
            try {
                var dnsResolve = System.Threading.Tasks.Task.Run(() => Dns.GetHostAddresses(hostNameOrAddress));

                // On timeout the lookup keeps running and its result is never collected. 0 waits
                // without limit, as 0 means no timeout for the sockets too.
                if(dnsResolve.Wait(waitTimeInMilliseconds > 0 ? waitTimeInMilliseconds : System.Threading.Timeout.Infinite)) {
                    var addressList = dnsResolve.Result;
                    var result = addressList.Where(ip => !(ip.AddressFamily == AddressFamily.InterNetworkV6)); // Remove IPV6 results

                    if(result != null && result.Any()) return result.First();
                }
            } catch { }

            // Any failure, timeout or lack of an IPv4 address ends up as HostNotFound.
            throw new SocketException((int)SocketError.HostNotFound);
        }
    }
}
