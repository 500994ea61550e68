// Part of the plain stand-in for Android, which can't be had here: what StartActivity throws when no activity
// answers the intent.
namespace Android.Content
{
    public class ActivityNotFoundException : Java.Lang.Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }
}
