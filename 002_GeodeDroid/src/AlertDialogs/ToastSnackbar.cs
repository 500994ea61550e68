using System;
using Android.Widget;
using Microsoft.Maui.ApplicationModel;
using Mvvm.Core.Notification;
using SELVEREN.Common.Logging;

namespace Geode.Droid.AlertDialogs
{
    /// <summary>
    /// Shows toast notifications as Android toasts.
    /// </summary>
    public static class ToastSnackbar
    {
        /// <summary>
        /// Longest time a short toast stays on screen; a notification asking for longer gets a long toast.
        /// </summary>
        private static readonly TimeSpan _shortToastDuration = TimeSpan.FromSeconds(2);

        /// <summary>
        /// Shows the notification's caption and message as a toast, on the main thread. A failure to show it is
        /// logged, not thrown.
        /// </summary>
        /// <param name="notification">The notification to show.</param>
        /// <param name="logger">Where a failure is logged.</param>
        public static void Show(ToastNotification notification, ILogger logger)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    var text = string.IsNullOrEmpty(notification.Caption)
                        ? notification.Message
                        : notification.Caption + Environment.NewLine + notification.Message;
                    var length = notification.Timeout > _shortToastDuration ? ToastLength.Long : ToastLength.Short;
                    Toast.MakeText(Android.App.Application.Context, text, length).Show();
                }
                catch (Exception e)
                {
                    logger.Error("Could not show the toast notification", e);
                }
            });
        }
    }
}
