// Part of the plain stand-in for Android, which can't be had here: the app's private folders. The app's data lives
// in the folder the setting ANDROID_APP_DATA (an environment variable) names, or else in "appdata" beside the
// program; files/, cache/ and the external storage's external/files/ are made in it on first use.
using System;
using System.IO;

namespace Android.Content
{
    public partial class Context
    {
        /// <summary>
        /// The environment variable that names the app's data folder.
        /// </summary>
        public const string AppDataSetting = "ANDROID_APP_DATA";

        public virtual Java.IO.File FilesDir => AppFolder("files");

        public virtual Java.IO.File CacheDir => AppFolder("cache");

        /// <summary>
        /// Gets the app's folder on external storage, or its subfolder of the given type (null: the folder itself).
        /// </summary>
        public virtual Java.IO.File GetExternalFilesDir(string type)
        {
            var folder = Path.Combine("external", "files");
            return AppFolder(type == null ? folder : Path.Combine(folder, type));
        }

        private static Java.IO.File AppFolder(string name)
        {
            var root = Environment.GetEnvironmentVariable(AppDataSetting) ?? Path.Combine(AppContext.BaseDirectory, "appdata");
            return new Java.IO.File(Directory.CreateDirectory(Path.Combine(root, name)).FullName);
        }
    }
}
