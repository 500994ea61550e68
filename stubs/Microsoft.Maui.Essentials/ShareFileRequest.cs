// Part of the stand-in for Microsoft.Maui.Essentials (whose net10.0 build throws here): a request to share a file.
namespace Microsoft.Maui.ApplicationModel.DataTransfer
{
    /// <summary>
    /// Asks the share sheet to offer one file.
    /// </summary>
    public class ShareFileRequest
    {
        /// <summary>
        /// Creates the request for the given file.
        /// </summary>
        public ShareFileRequest(ShareFile file)
        {
            File = file;
        }

        /// <summary>
        /// Gets the file to share.
        /// </summary>
        public ShareFile File { get; }
    }
}
