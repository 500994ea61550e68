// Part of the plain stand-in for Android, which can't be had here: AndroidX's helpers over Context.
using Android.Content;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>
        /// The flag of a receiver that only the app's own broadcasts reach; the stand-in's broadcasts are all the app's.
        /// </summary>
        public const int ReceiverNotExported = 0x4;

        public static Intent RegisterReceiver(Context context, BroadcastReceiver receiver, IntentFilter filter, int flags)
        {
            return context.RegisterReceiver(receiver, filter);
        }
    }
}
