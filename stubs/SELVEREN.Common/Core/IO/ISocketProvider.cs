// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
namespace SELVEREN.Common.Core.IO
{
    /// <summary>
    /// Supplies stream sockets and turns host names into IP addresses for them.
    /// </summary>
    public interface ISocketProvider
    {
        /// <summary>
        /// Creates a new, unconnected stream socket.
        /// </summary>
        IStreamSocket CreateStream();

        /// <summary>
        /// Gets the IP address bytes of the host.
        /// </summary>
        /// <param name="host">Host name or address text.</param>
        byte[] GetHostAddress(string host);
    }
}
