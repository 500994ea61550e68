using System.Threading.Tasks;
using SELVEREN.Common.Core.IO;

namespace Geode.Core.Services
{
    /// <summary>
    /// Lets the user pick a file, of the given types when filters are passed.
    /// </summary>
    public interface IFilePickerService
    {
        /// <summary>
        /// Returns the picked file, or null when the user cancels.
        /// </summary>
        Task<FilePath> PickFile(string title, params FilePickerFilter[] filters);
    }
}
