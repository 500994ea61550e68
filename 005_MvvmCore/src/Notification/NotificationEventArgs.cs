/*
 * Event data carrying one notification of type T, set in the constructor and read-only afterwards.
 */
using System;

namespace Mvvm.Core.Notification
{
    public class NotificationEventArgs<T> : EventArgs
        where T : Notification
    {
        public NotificationEventArgs(T notification)
        {
            this.Notification = notification;
        }

        public T Notification { get; private set; }
    }
}
