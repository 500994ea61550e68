// Part of the plain stand-in for Android, which can't be had here: the app's access to content providers, which
// the app passes to Settings.
namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        private ContentResolver()
        {
        }
    }
}
