// Part of the stand-in for Microsoft.Maui.Essentials (whose net10.0 build throws here): what a file picker is asked
// to show.
namespace Microsoft.Maui.Storage
{
    public class PickOptions
    {
        /// <summary>
        /// Gets or sets the picker's title.
        /// </summary>
        public string PickerTitle { get; set; }

        /// <summary>
        /// Gets or sets the kinds of files offered; null for any file.
        /// </summary>
        public FilePickerFileType FileTypes { get; set; }
    }
}
