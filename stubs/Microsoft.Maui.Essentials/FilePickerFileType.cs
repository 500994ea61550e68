// Part of the stand-in for Microsoft.Maui.Essentials (whose net10.0 build throws here): the kinds of files a picker
// offers, per platform (MIME types on Android).
using System.Collections.Generic;
using Microsoft.Maui.Devices;

namespace Microsoft.Maui.Storage
{
    public class FilePickerFileType
    {
        /// <summary>
        /// Creates the file types from each platform's list. The stand-in's picker does not filter by them.
        /// </summary>
        public FilePickerFileType(IDictionary<DevicePlatform, IEnumerable<string>> fileTypes)
        {
        }
    }
}
