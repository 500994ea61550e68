// Part of the plain stand-in for Android, which can't be had here: the device's package manager, which the app
// passes to Intent.ResolveActivity.
namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        private PackageManager()
        {
        }
    }
}
