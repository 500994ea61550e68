// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
using System.IO;

namespace SELVEREN.Common.Core.IO
{
    /// <summary>
    /// A new, empty folder of its own in the system's temporary folder (on Android, the app's cache
    /// folder). It is left in place for whatever its files are handed to.
    /// </summary>
    public class TempDirectory
    {
        private TempDirectory(DirectoryPath directory)
        {
            Directory = directory;
        }

        /// <summary>
        /// Gets the path of the folder.
        /// </summary>
        public DirectoryPath Directory { get; }

        /// <summary>
        /// Creates a folder with a random name in the temporary folder.
        /// </summary>
        public static TempDirectory Create()
        {
            var directory = new DirectoryPath(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            directory.Touch();
            return new TempDirectory(directory);
        }

        /// <summary>
        /// Gets the path of a new file in the folder: a random name with the given extension. The
        /// file itself is not created.
        /// </summary>
        /// <param name="extension">The file name extension, with or without the dot.</param>
        public FilePath GetFile(string extension)
        {
            return Directory.CombineWithFilePath(Path.ChangeExtension(Path.GetRandomFileName(), extension));
        }
    }
}
