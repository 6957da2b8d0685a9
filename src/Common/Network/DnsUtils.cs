using System.Net;
using System.Net.Sockets;
using Common.Linq;

namespace Common.Network {
    public static class DnsUtils {
        private delegate IPAddress[] GetAddressListHandler(string hostName);

        /// <seealso>http://stackoverflow.com/questions/804456/how-can-i-force-an-httpwebrequest-to-time-out-in-c-sharp</seealso>
        public static IPAddress GetIPv4Address(string hostNameOrAddress, int waitTimeInMilliseconds) {
            try {
                var dnsResolve = new GetAddressListHandler(Dns.GetHostAddresses);
                var asyncResult = dnsResolve.BeginInvoke(hostNameOrAddress, null, null);

                // On timeout the lookup keeps running and its result is never collected.
                if(asyncResult.AsyncWaitHandle.WaitOne(waitTimeInMilliseconds, false)) {
                    var addressList = dnsResolve.EndInvoke(asyncResult);
                    var result = addressList.Where(ip => !(ip.AddressFamily == AddressFamily.InterNetworkV6)); // Remove IPV6 results

                    if(result != null && result.Any()) return result.First();
                }
            } catch { }

            // Any failure, timeout or lack of an IPv4 address ends up as HostNotFound.
            throw new SocketException((int)SocketError.HostNotFound);
        }
    }
}
