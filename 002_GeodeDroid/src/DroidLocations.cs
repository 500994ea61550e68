/*
 * Maps app folders onto Android storage. Captured, Export, Log and Shared sit under the app's
 * external files folder and are created when read; local data uses the internal files folder as it
 * is.
 */
using Geode.Core.Model;
using System.IO;

namespace Geode.Droid
{
    public class DroidLocations : ILocations
    {
        #region Properties

        public string CaptureInputDataFolder => GetAndInitalizePath("Captured");

        public string ExportFilesFolder => GetAndInitalizePath("Export");

        public string LocalAppDataFolder => Android.App.Application.Context.FilesDir.Path;

        public static string LogFileName => "geode_log.txt";

        public static string LogsFolder => GetAndInitalizePath("Log");

        public string SharedAppDataFolder => GetAndInitalizePath("Shared");

        #endregion Properties

        #region Methods

        /// <summary>
        /// Runs on every property read, so a deleted folder is created again; an existing one is
        /// left alone.
        /// </summary>
        private static string GetAndInitalizePath(string folderName)
        {
            var path = Path.Combine(Android.App.Application.Context.GetExternalFilesDir(null)!.Path, folderName);
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            return path;
        }

        #endregion Methods
    }
}
