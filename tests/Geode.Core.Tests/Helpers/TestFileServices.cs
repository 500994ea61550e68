using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Geode.Core.Model;
using Geode.Core.Services;
using SELVEREN.Common.Core.IO;

namespace Geode.Core.Tests.Helpers
{
    /// <summary>
    /// Test helper: the platform's file export (a share or save dialog in the app). It saves the
    /// contents in the export folder under the suggested name and the first filter's extension.
    /// </summary>
    public class TestFileExportService : IFileExportService
    {
        private readonly ILocations _locations;

        public TestFileExportService(ILocations locations)
        {
            _locations = locations;
        }

        public Task ExportFile(string suggestedFileName, byte[] contents, params FilePickerFilter[] filters)
        {
            var file = Path.Combine(_locations.ExportFilesFolder, suggestedFileName + "." + filters.First().Extensions.First());
            File.WriteAllBytes(file, contents);
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Test helper: the platform's file picker (the system picker in the app); it picks the file the
    /// test set, or cancels when none is set.
    /// </summary>
    public class TestFilePickerService : IFilePickerService
    {
        /// <summary>
        /// The file the next pick gives.
        /// </summary>
        public string NextFile { get; set; }

        public Task<FilePath> PickFile(string title, params FilePickerFilter[] filters)
        {
            return Task.FromResult(NextFile == null ? null : new FilePath(NextFile));
        }
    }
}
