// Part of the stand-in for Microsoft.Maui.Essentials (whose net10.0 build throws here): the system's share sheet. The
// sheet is a screen of the host, so the stand-in keeps each request it is given, in order, where a test can read it.
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Microsoft.Maui.ApplicationModel.DataTransfer
{
    public static class Share
    {
        /// <summary>
        /// Gets the requests made so far, oldest first: the stand-in's record of what the share sheet was shown.
        /// </summary>
        public static ConcurrentQueue<ShareFileRequest> Requests { get; } = new ConcurrentQueue<ShareFileRequest>();

        /// <summary>
        /// Shows the share sheet for a file: records the request.
        /// </summary>
        public static Task RequestAsync(ShareFileRequest request)
        {
            Requests.Enqueue(request);
            return Task.CompletedTask;
        }
    }
}
