// Part of the stand-in for Microsoft.Maui.Essentials (whose net10.0 build throws here): the app's folders, which are
// the Android stand-in's (Context.CacheDir).
namespace Microsoft.Maui.Storage
{
    public static class FileSystem
    {
        /// <summary>
        /// Gets the app's cache folder.
        /// </summary>
        public static string CacheDirectory => Android.App.Application.Context.CacheDir.Path;
    }
}
