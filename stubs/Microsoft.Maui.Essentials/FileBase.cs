// Part of the stand-in for Microsoft.Maui.Essentials (whose net10.0 build throws here): a file handed between the
// app and the system's screens (a picked file, a shared file).
using System.IO;
using System.Threading.Tasks;

namespace Microsoft.Maui.Storage
{
    /// <summary>
    /// A file given by its full path.
    /// </summary>
    public class FileBase
    {
        /// <summary>
        /// Creates the file of the given path.
        /// </summary>
        public FileBase(string fullPath)
        {
            FullPath = fullPath;
        }

        /// <summary>
        /// Gets the full path of the file.
        /// </summary>
        public string FullPath { get; }

        /// <summary>
        /// Gets the file's name, without its folder.
        /// </summary>
        public string FileName => Path.GetFileName(FullPath);

        /// <summary>
        /// Opens the file for reading.
        /// </summary>
        public Task<Stream> OpenReadAsync()
        {
            return Task.FromResult<Stream>(File.OpenRead(FullPath));
        }
    }
}
