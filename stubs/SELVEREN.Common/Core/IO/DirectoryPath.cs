// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
using System.IO;

namespace SELVEREN.Common.Core.IO
{
    /// <summary>
    /// The path of a folder, from which the paths of folders and files inside it are made. The
    /// folder is only created on disk by <see cref="Touch"/>.
    /// </summary>
    public class DirectoryPath
    {
        private readonly string _path;

        /// <summary>
        /// Creates the path of the given folder.
        /// </summary>
        /// <param name="path">Path of the folder.</param>
        public DirectoryPath(string path)
        {
            _path = path;
        }

        /// <summary>
        /// Gets the path of a folder inside this one.
        /// </summary>
        /// <param name="path">Name or relative path of the inner folder.</param>
        public DirectoryPath Combine(string path)
        {
            return new DirectoryPath(Path.Combine(_path, path));
        }

        /// <summary>
        /// Gets the path of a file inside this folder.
        /// </summary>
        /// <param name="path">Name or relative path of the file.</param>
        public FilePath CombineWithFilePath(string path)
        {
            return new FilePath(Path.Combine(_path, path));
        }

        /// <summary>
        /// Creates the folder, with any missing parent folders, unless it exists.
        /// </summary>
        public void Touch()
        {
            Directory.CreateDirectory(_path);
        }

        public override string ToString()
        {
            return _path;
        }
    }
}
