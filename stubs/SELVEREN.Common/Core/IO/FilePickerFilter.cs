// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
using System.Collections.Generic;

namespace SELVEREN.Common.Core.IO
{
    /// <summary>
    /// A kind of file offered in file pickers and exports: its MIME types and its file name
    /// extensions (without the dot).
    /// </summary>
    public class FilePickerFilter
    {
        /// <summary>
        /// JSON files.
        /// </summary>
        public static readonly FilePickerFilter Json = new FilePickerFilter(new[] { "application/json" }, new[] { "json" });

        private FilePickerFilter(IEnumerable<string> mimeTypes, IEnumerable<string> extensions)
        {
            MimeTypes = mimeTypes;
            Extensions = extensions;
        }

        /// <summary>
        /// Gets the MIME types of the files.
        /// </summary>
        public IEnumerable<string> MimeTypes { get; }

        /// <summary>
        /// Gets the file name extensions, without the dot.
        /// </summary>
        public IEnumerable<string> Extensions { get; }
    }
}
