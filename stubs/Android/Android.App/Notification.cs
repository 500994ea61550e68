// Part of the plain stand-in for Android, which can't be had here: a notification, what it says and what tapping it
// or its action buttons does. No shade shows it; NotificationManagerCompat keeps the ones posted.
using System.Collections.Generic;
using Android.OS;

namespace Android.App
{
    public class Notification : Java.Lang.Object
    {
        public const string CategoryService = "service";

        /// <summary>
        /// The key of the title in <see cref="Extras"/>.
        /// </summary>
        public const string ExtraTitle = "android.title";

        /// <summary>
        /// The key of the text in <see cref="Extras"/>.
        /// </summary>
        public const string ExtraText = "android.text";

        public string Category { get; set; }

        /// <summary>
        /// Gets or sets the action buttons shown with the notification.
        /// </summary>
        public IList<Action> Actions { get; set; }

        /// <summary>
        /// Gets or sets the intent sent when the notification is tapped.
        /// </summary>
        public PendingIntent ContentIntent { get; set; }

        /// <summary>
        /// Gets or sets the notification's content (title, text) by key.
        /// </summary>
        public Bundle Extras { get; set; } = new Bundle();

        /// <summary>
        /// A button of a notification.
        /// </summary>
        public class Action : Java.Lang.Object
        {
            public Action(int icon, string title, PendingIntent intent)
            {
                Title = title;
                ActionIntent = intent;
            }

            public string Title { get; }

            /// <summary>
            /// Gets the intent sent when the button is tapped.
            /// </summary>
            public PendingIntent ActionIntent { get; }
        }
    }

    /// <summary>
    /// How much a notification channel may interrupt the user.
    /// </summary>
    public enum NotificationImportance
    {
        Default = 3
    }
}
