/*
 * Writes a byte array to a new temporary file, then opens the platform share sheet for that file.
 * Only the first extension of the first filter is used. With no filters or an empty extension,
 * nothing is written and the task simply completes.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Geode.Core.Services;
using SELVEREN.Common.Core.IO;
using Microsoft.Maui.ApplicationModel.DataTransfer;

namespace Geode.Droid.Services
{
    public class DroidFileExportService : IFileExportService
    {
        readonly IApplication _application;

        public DroidFileExportService(IApplication application)
        {
            _application = application;
        }

        public async Task ExportFile(string suggestedFileName, byte[] fileContents,
            params FilePickerFilter[] filters)
        {
            string? extension = filters.FirstOrDefault()
                                      ?.Extensions
                                      .FirstOrDefault();
            if (string.IsNullOrEmpty(extension)) return;

            var tempDirectory = TempDirectory.Create();
            // A non-empty name gets the extension appended, e.g. "report" with a filter listing
            // csv gives report.csv in the new temp directory.
            FilePath outputFile = string.IsNullOrEmpty(suggestedFileName)
                                      ? tempDirectory.GetFile(extension)
                                      : tempDirectory.Directory.CombineWithFilePath(suggestedFileName + "." +
                                                                                    extension);
            await File.WriteAllBytesAsync((string)outputFile, fileContents);
            // The share request is raised through the UI dispatcher, and only after the file has
            // been fully written.
            await _application.InvokeOnUIAsync(()=>Share.RequestAsync(new ShareFileRequest(new ShareFile((string)outputFile))));
        }
    }
}
