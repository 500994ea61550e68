// Part of the plain stand-in for Android, which can't be had here: the system's notifications as AndroidX reaches
// them. There is no shade to show them: the notifications posted (by Notify or a foreground service) are kept, one
// per id, until cancelled, and ActiveNotifications lists them, as on Android.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Service.Notification;

namespace AndroidX.Core.App
{
    public sealed class NotificationManagerCompat : Java.Lang.Object
    {
        private static readonly NotificationManagerCompat Instance = new NotificationManagerCompat();
        private static readonly SortedDictionary<int, Notification> Posted = new SortedDictionary<int, Notification>();

        private NotificationManagerCompat()
        {
        }

        /// <summary>
        /// Gets the app's notifications now posted, by id.
        /// </summary>
        public IList<StatusBarNotification> ActiveNotifications
        {
            get
            {
                lock (Posted)
                {
                    return Posted.Select(p => new StatusBarNotification(p.Key, p.Value)).ToList();
                }
            }
        }

        public static NotificationManagerCompat From(Context context) => Instance;

        /// <summary>
        /// Creates the channel notifications are posted in; with no shade, the stand-in keeps nothing of it.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannelCompat channel)
        {
        }

        internal static void Notify(int id, Notification notification)
        {
            lock (Posted)
            {
                Posted[id] = notification;
            }
        }

        internal static void Cancel(int id)
        {
            lock (Posted)
            {
                Posted.Remove(id);
            }
        }
    }
}
