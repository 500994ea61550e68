// Part of the stand-in for Microsoft.Maui.Essentials (whose net10.0 build throws here): the app's version, which
// Android takes from the app manifest's android:versionName. The stand-in reads AndroidManifest.xml beside the program.
using System;
using System.IO;
using System.Xml.Linq;

namespace Microsoft.Maui.ApplicationModel
{
    public static class VersionTracking
    {
        private static readonly XName _versionName = XNamespace.Get("http://schemas.android.com/apk/res/android") + "versionName";

        /// <summary>
        /// Gets the android:versionName of AndroidManifest.xml in the program's folder, or "1.0" when there is no
        /// manifest or it names no version.
        /// </summary>
        public static string CurrentVersion
        {
            get
            {
                var path = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
                return File.Exists(path) ? (string)XDocument.Load(path).Root?.Attribute(_versionName) ?? "1.0" : "1.0";
            }
        }
    }
}
