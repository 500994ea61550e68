// Part of the stand-in for Microsoft.Maui.Essentials (whose net10.0 build throws here): the file a picker returns.
namespace Microsoft.Maui.Storage
{
    /// <summary>
    /// A file the user picked.
    /// </summary>
    public class FileResult : FileBase
    {
        /// <summary>
        /// Creates the result for the file of the given path.
        /// </summary>
        public FileResult(string fullPath) : base(fullPath)
        {
        }
    }
}
