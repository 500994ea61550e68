// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
using System.IO;

namespace SELVEREN.Common.Core.IO
{
    /// <summary>
    /// The full path of a file, usable wherever a path string is expected.
    /// </summary>
    public class FilePath
    {
        private readonly string _path;

        public FilePath(string path)
        {
            _path = path;
        }

        /// <summary>
        /// Gets the path of the folder that holds the file.
        /// </summary>
        public DirectoryPath Parent => new DirectoryPath(Path.GetDirectoryName(_path));

        public static implicit operator string(FilePath filePath)
        {
            return filePath?._path;
        }

        public override string ToString()
        {
            return _path;
        }
    }
}
