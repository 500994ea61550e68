// Part of the plain stand-in for Android, which can't be had here: a notification as posted, with its id.
namespace Android.Service.Notification
{
    public class StatusBarNotification : Java.Lang.Object
    {
        internal StatusBarNotification(int id, Android.App.Notification notification)
        {
            Id = id;
            Notification = notification;
        }

        public int Id { get; }

        public Android.App.Notification Notification { get; }
    }
}
