/*
 * Shows the system file picker and returns the path of a local copy of the chosen file. The
 * filters are reduced to one Android list of MIME types, and the picked result is copied into the
 * app cache by GetFilePath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Geode.Core.Services;
using SELVEREN.Common.Core.IO;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace Geode.Droid.Services
{
    public class DroidFilePickerService : IFilePickerService
    {
        readonly IApplication _application;

        public DroidFilePickerService(IApplication application)
        {
            _application = application;
        }
        
        public async Task<FilePath?> PickFile(string? pickerTitle, params FilePickerFilter[]? filters)
        {

            // Null or empty filters leave FileTypes null, so the picker is not limited. Otherwise
            // the MIME types from all filters are merged and duplicates dropped, e.g. two filters
            // that both list text/plain yield it once.
            FilePickerFileType? fileType = filters == null || filters.Length == 0
                                               ? null
                                               : new(new Dictionary<DevicePlatform, IEnumerable<string>>
                                               {
                                                   {
                                                       DevicePlatform.Android, filters.SelectMany(f => f.MimeTypes)
                                                                                      .Distinct()
                                                                                      .ToArray()
                                                   },
                                               });
            
            var options = new PickOptions
            {
                PickerTitle = pickerTitle ?? "Pick a file",
                FileTypes   = fileType,
            };

            // The first await gets the picker task back from the UI thread and the second waits
            // for the user's choice. A cancelled pick yields null.
            var fileResult = await await _application.InvokeOnUIAsync(() => FilePicker.PickAsync(options));
            if (fileResult == null) return null;
            return await fileResult.GetFilePath();
        }
    }
}
