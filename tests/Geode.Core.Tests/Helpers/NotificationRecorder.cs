using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Mvvm.Core.Notification;

namespace Geode.Core.Tests.Helpers
{
    /// <summary>
    /// Test helper: keeps every toast and user notification sent through the notification hub, in
    /// order, so a test can wait for one and choose its actions as the user would.
    /// </summary>
    public sealed class NotificationRecorder : IDisposable
    {
        private readonly object _lock = new object();
        private readonly List<Notification> _notifications = new List<Notification>();

        public NotificationRecorder()
        {
            NotificationHub.ToastNotificationRequest += WhenToastIsSent;
            NotificationHub.UserNotificationRequest += WhenUserNotificationIsSent;
        }

        /// <summary>
        /// Forgets the notifications kept so far, dismissing the user notifications still open as
        /// the user would (an open one hides the screen beneath and blocks back navigation).
        /// </summary>
        public void Clear()
        {
            List<UserNotification> open;
            lock (_lock)
            {
                open = _notifications.OfType<UserNotification>().Where(n => !n.IsDismissed).ToList();
                _notifications.Clear();
            }

            foreach (var notification in open)
            {
                notification.Dismiss();
            }
        }

        /// <summary>
        /// Waits for a toast that <paramref name="match"/> accepts.
        /// </summary>
        /// <returns>The toast, or null when none came within the timeout.</returns>
        public ToastNotification WaitForToast(Func<ToastNotification, bool> match, int timeoutMilliseconds = 5000)
        {
            return WaitFor(match, timeoutMilliseconds);
        }

        /// <summary>
        /// Waits for a user notification that <paramref name="match"/> accepts.
        /// </summary>
        /// <returns>The notification, or null when none came within the timeout.</returns>
        public UserNotification WaitForUserNotification(Func<UserNotification, bool> match, int timeoutMilliseconds = 5000)
        {
            return WaitFor(match, timeoutMilliseconds);
        }

        public void Dispose()
        {
            NotificationHub.ToastNotificationRequest -= WhenToastIsSent;
            NotificationHub.UserNotificationRequest -= WhenUserNotificationIsSent;
        }

        private T WaitFor<T>(Func<T, bool> match, int timeoutMilliseconds) where T : Notification
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            lock (_lock)
            {
                while (true)
                {
                    var found = _notifications.OfType<T>().FirstOrDefault(match);
                    var left = deadline - DateTime.UtcNow;
                    if (found != null || left <= TimeSpan.Zero)
                    {
                        return found;
                    }

                    Monitor.Wait(_lock, left);
                }
            }
        }

        private void Add(Notification notification)
        {
            lock (_lock)
            {
                _notifications.Add(notification);
                Monitor.PulseAll(_lock);
            }
        }

        private void WhenToastIsSent(object sender, NotificationEventArgs<ToastNotification> e)
        {
            Add(e.Notification);
        }

        private void WhenUserNotificationIsSent(object sender, NotificationEventArgs<UserNotification> e)
        {
            Add(e.Notification);
        }
    }
}
