/*
 * Builds toast notifications and passes them to NotificationHub, which raises its toast event for
 * listeners, possibly later on the UI thread. Each static Send overload creates an instance, sets
 * its color, click command and optional timeout, sends it at once and returns it so the caller can
 * keep a reference. The severity-named helpers only fill in the severity.
 */
using System;
using System.Windows.Input;

namespace Mvvm.Core.Notification
{
    public class ToastNotification : Notification
    {
        public ToastNotification(string message, string caption, NotificationSeverity severity)
            : base(message, caption, severity)
        {
        }


        public static ToastNotification Send(string message, string caption, NotificationSeverity severity, string color = null, ICommand clickCommand = null, TimeSpan? timeout = null)
        {
            // The object initializer sets the extra properties before Send runs, so listeners
            // already see them on the event.
            var notification = new ToastNotification(message, caption, severity)
            {
                Color = color,
                Command = clickCommand,
                Timeout = timeout
            };
            notification.Send();

            return notification;
        }

        public string Color { get; set; }
        public ICommand Command { get; set; }

        public TimeSpan? Timeout { get; set; }


        /// <summary>
        /// Sets the severity to Normal and passes every other argument through unchanged.
        /// </summary>
        public static ToastNotification Send(string message, string caption, string color = null, ICommand clickCommand = null, TimeSpan? timeout = null)
        {
            return Send(message, caption, NotificationSeverity.Normal, color, clickCommand, timeout);
        }

        /// <summary>
        /// Sends the error.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <returns></returns>
        public static ToastNotification SendError(string message, string caption)
        {
            return Send(message, caption, NotificationSeverity.Error);
        }

        /// <summary>
        /// Unlike the other helpers, the caption may be left out and a fixed color string is
        /// passed; the others leave Color null.
        /// </summary>
        public static ToastNotification SendNormal(string message, string caption = null)
        {
            return Send(message, caption, NotificationSeverity.Normal, "#333333");
        }

        public static ToastNotification SendSuccess(string message, string caption)
        {
            return Send(message, caption, NotificationSeverity.Success);
        }

        /// <summary>
        /// Sends the warning.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <returns></returns>
        public static ToastNotification SendWarning(string message, string caption)
        {
            return Send(message, caption, NotificationSeverity.Warning);
        }

        /// <summary>
        /// Each call passes this same instance to the hub again, so repeated calls notify listeners
        /// repeatedly.
        /// </summary>
        public override void Send()
        {
            NotificationHub.SendNotification(this);
        }
    }
}
