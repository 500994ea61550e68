// Part of the plain stand-in for Android, which can't be had here: a notification channel, a kind of notification
// the user can turn on or off.
namespace AndroidX.Core.App
{
    public class NotificationChannelCompat : Java.Lang.Object
    {
        private NotificationChannelCompat(string id)
        {
            Id = id;
        }

        public string Id { get; }

        public class Builder : Java.Lang.Object
        {
            private readonly string _id;

            /// <summary>
            /// Starts a channel with the id and an Android.App.NotificationImportance.
            /// </summary>
            public Builder(string id, int importance)
            {
                _id = id;
            }

            /// <summary>
            /// Sets the name the user sees; the stand-in shows none.
            /// </summary>
            public Builder SetName(string name) => this;

            public NotificationChannelCompat Build() => new NotificationChannelCompat(_id);
        }
    }
}
