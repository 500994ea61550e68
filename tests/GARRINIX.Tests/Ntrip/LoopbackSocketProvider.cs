using System.Net;
using GARRINIX.Ntrip;

namespace GARRINIX.Tests.Ntrip
{
    /// <summary>
    /// Test helper standing in for the app's socket provider (SELVEREN.Common.Android.IO.Ports.SocketProvider,
    /// which no file holds yet): GARRINIX's own sockets, with caster addresses given as IP text; the tests
    /// only use 127.0.0.1.
    /// </summary>
    public class LoopbackSocketProvider : SocketProvider
    {
        public override byte[] GetHostAddress(string casterAddress)
        {
            return IPAddress.Parse(casterAddress).GetAddressBytes();
        }
    }
}
