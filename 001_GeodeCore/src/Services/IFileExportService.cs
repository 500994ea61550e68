using System.Threading.Tasks;
using SELVEREN.Common.Core.IO;

namespace Geode.Core.Services
{
    /// <summary>
    /// Hands file contents to the user (a save or share dialog) under a suggested name, with the
    /// extension of the given filters.
    /// </summary>
    public interface IFileExportService
    {
        Task ExportFile(string suggestedFileName, byte[] contents, params FilePickerFilter[] filters);
    }
}
