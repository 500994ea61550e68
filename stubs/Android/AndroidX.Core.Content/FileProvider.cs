// Part of the plain stand-in for Android, which can't be had here: the provider through which the app shares its
// files with other apps as content URIs. The stand-in's provider shares every path, as a <root-path name="root">
// entry does: content://AUTHORITY/root/ABSOLUTE-PATH.
using Android.Content;

namespace AndroidX.Core.Content
{
    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            return Android.Net.Uri.Parse($"content://{authority}/root{file.AbsolutePath}");
        }
    }
}
