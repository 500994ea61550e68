using System.Linq;
using System.Net;
using System.Net.Sockets;
using SELVEREN.Common.Logging;

namespace SELVEREN.Common.Android.IO.Ports
{
    /// <summary>
    /// Sockets for the app (GARRINIX's IPv4 stream sockets), with host names looked up through the device's DNS.
    /// </summary>
    public class SocketProvider : GARRINIX.Ntrip.SocketProvider
    {
        private readonly ILogger _logger;

        public SocketProvider(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Gives the first IPv4 address of the host; a host that can't be looked up throws SocketException.
        /// </summary>
        public override byte[] GetHostAddress(string casterAddress)
        {
            _logger.Debug($"Looking up {casterAddress}");
            return Dns.GetHostAddresses(casterAddress)
                .First(a => a.AddressFamily == AddressFamily.InterNetwork)
                .GetAddressBytes();
        }
    }
}
