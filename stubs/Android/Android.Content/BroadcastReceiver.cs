// Part of the plain stand-in for Android, which can't be had here: a receiver of broadcast intents.
namespace Android.Content
{
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        /// <summary>
        /// Called on the main thread for each broadcast the receiver is registered for.
        /// </summary>
        public abstract void OnReceive(Context context, Intent intent);
    }
}
