// Part of the stand-in for Microsoft.Maui.Essentials (whose net10.0 build throws here): a file to share.
using Microsoft.Maui.Storage;

namespace Microsoft.Maui.ApplicationModel.DataTransfer
{
    /// <summary>
    /// A file given to the share sheet by its full path.
    /// </summary>
    public class ShareFile : FileBase
    {
        /// <summary>
        /// Creates the file to share from its full path.
        /// </summary>
        public ShareFile(string fullPath) : base(fullPath)
        {
        }
    }
}
