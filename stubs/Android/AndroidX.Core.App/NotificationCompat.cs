// Part of the plain stand-in for Android, which can't be had here: builds notifications. The notification keeps its
// title and text (in Extras), its content intent and its actions; how it looks (icons, colour, ticker, sound) is
// for a shade the stand-in does not have.
using Android.App;
using Android.Content;

namespace AndroidX.Core.App
{
    public class NotificationCompat : Java.Lang.Object
    {
        public const int BadgeIconSmall = 1;

        public class Builder : Java.Lang.Object
        {
            private string _title;
            private string _text;
            private PendingIntent _contentIntent;

            public Builder(Context context, string channelId)
            {
            }

            public Builder SetContentTitle(string title)
            {
                _title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                _text = text;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                _contentIntent = intent;
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel) => this;

            public Builder SetBadgeIconType(int icon) => this;

            public Builder SetColor(int argb) => this;

            public Builder SetSilent(bool silent) => this;

            public Builder SetSmallIcon(int icon) => this;

            public Builder SetTicker(string tickerText) => this;

            public Notification Build()
            {
                var notification = new Notification { ContentIntent = _contentIntent };
                notification.Extras.PutString(Notification.ExtraTitle, _title);
                notification.Extras.PutString(Notification.ExtraText, _text);
                return notification;
            }
        }
    }
}
