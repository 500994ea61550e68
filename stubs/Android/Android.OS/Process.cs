// Part of the plain stand-in for Android, which can't be had here: the app's process.
namespace Android.OS
{
    public class Process : Java.Lang.Object
    {
        /// <summary>
        /// Gets the app's user id; the stand-in's app has the first id Android gives apps (10000).
        /// </summary>
        public static int MyUid() => 10000;
    }
}
