// Part of the plain stand-in for Android, which can't be had here: an activity, one screen of the app.
using Android.Content;

namespace Android.App
{
    public partial class Activity : Context
    {
        /// <summary>
        /// Starts the activity for a result. The stand-in has no system screens (the Bluetooth prompt and the
        /// like), so an intent for one shows nothing and gives no result.
        /// </summary>
        public virtual void StartActivityForResult(Intent intent, int requestCode)
        {
        }
    }
}
