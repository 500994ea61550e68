// Part of the plain stand-in for Android, which can't be had here: an intent the app hands to the system to send
// later (from a notification, for instance). Sending it starts the activity, or sends the broadcast, it was made for.
using System;
using Android.Content;

namespace Android.App
{
    public sealed class PendingIntent : Java.Lang.Object
    {
        private readonly Context _context;
        private readonly Intent _intent;
        private readonly bool _isActivity;

        private PendingIntent(Context context, Intent intent, bool isActivity)
        {
            _context = context;
            _intent = intent;
            _isActivity = isActivity;
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(context, intent, true);
        }

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(context, intent, false);
        }

        /// <summary>
        /// Sends the intent, as the system does when the user taps what holds it.
        /// </summary>
        public void Send()
        {
            if (_isActivity)
            {
                _context.StartActivity(_intent);
            }
            else
            {
                _context.SendBroadcast(_intent);
            }
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        Immutable = 0x4000000,
        UpdateCurrent = 0x8000000,
        CancelCurrent = 0x10000000
    }
}
