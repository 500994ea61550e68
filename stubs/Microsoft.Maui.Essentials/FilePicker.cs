// Part of the stand-in for Microsoft.Maui.Essentials (whose net10.0 build throws here): the system's file picker. The
// picker is a screen of the host, so the stand-in's user is a setting: the environment variable
// MAUI_FILE_PICKER_RESULT names the file each pick returns; unset or empty, the pick is cancelled.
using System;
using System.Threading.Tasks;

namespace Microsoft.Maui.Storage
{
    public static class FilePicker
    {
        /// <summary>
        /// The environment variable that names the file a pick returns.
        /// </summary>
        public const string ResultSetting = "MAUI_FILE_PICKER_RESULT";

        /// <summary>
        /// Picks a file: the one the setting names, or null (a cancelled pick) when it names none. The options'
        /// title and file types are not shown to anyone, and the named file is not checked against the types.
        /// </summary>
        public static Task<FileResult> PickAsync(PickOptions options = null)
        {
            var path = Environment.GetEnvironmentVariable(ResultSetting);
            return Task.FromResult(string.IsNullOrEmpty(path) ? null : new FileResult(path));
        }
    }
}
