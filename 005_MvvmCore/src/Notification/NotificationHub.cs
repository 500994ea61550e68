using System;
using Mvvm.Core.ViewModel;

namespace Mvvm.Core.Notification
{
    /// <summary>
    /// Provides an implementation of the Notification Hub Pattern to deliver user and toast notifications to the different view models.
    /// </summary>
    public static class NotificationHub
    {

        /// <summary>
        /// Fired when toast notification has been sent.
        /// </summary>
        public static event EventHandler<NotificationEventArgs<ToastNotification>> ToastNotificationRequest;

        /// <summary>
        /// Fired when user notification has been sent.
        /// </summary>
        public static event EventHandler<NotificationEventArgs<UserNotification>> UserNotificationRequest;


        #region Public Members

        /// <summary>
        /// Internal so notifications reach the hub only through their own Send methods.
        /// </summary>
        internal static void SendNotification(UserNotification userNotification)
        {
            if (userNotification == null)
            {
                throw new ArgumentNullException("userNotification");
            }

            RaiseUserNotificationRequest(new NotificationEventArgs<UserNotification>(userNotification));
        }

        internal static void SendNotification(ToastNotification toastNotification)
        {
            if (toastNotification == null)
            {
                throw new ArgumentNullException("toastNotification");
            }

            RaiseToastNotificationRequest(new NotificationEventArgs<ToastNotification>(toastNotification));
        }

        /// <summary>
        /// Raises the toast notification request on the UI thread when a UI manager is available.
        /// </summary>
        /// <param name="args">The <see cref="NotificationEventArgs{ToastNotification}"/> instance containing the event data.</param>
        private static void RaiseToastNotificationRequest(NotificationEventArgs<ToastNotification> args)
        {
            var eventHandler = ToastNotificationRequest;
            if (eventHandler != null)
            {
                // Toasts are posted asynchronously to the UI thread, so the sender does not wait
                // for handlers to run.
                if (System.Mvvm.Current != null)
                {
                    System.Mvvm.Current.BeginInvokeOnUI(() => eventHandler(null, args));
                }
                else
                {
                    // With no UI manager, handlers run synchronously on the caller's thread.
                    eventHandler(null, args);
                }
            }
        }

        /// <summary>
        /// Raises the user notification request on the UI thread when a UI manager is available.
        /// </summary>
        /// <param name="args">The <see cref="NotificationEventArgs{UserNotification}"/> instance containing the event data.</param>
        private static void RaiseUserNotificationRequest(NotificationEventArgs<UserNotification> args)
        {
            var eventHandler = UserNotificationRequest;
            if (eventHandler != null)
            {
                if (System.Mvvm.Current != null)
                {
                    // User notifications are invoked synchronously on the UI thread, unlike
                    // toasts, so the sender returns only after handlers have run.
                    System.Mvvm.Current.InvokeOnUI(() => eventHandler(null, args));
                }
                else
                {
                    eventHandler(null, args);
                }
            }
        }

        #endregion

        /// <summary>
        /// Check to see if we can send a user notification that will be seen by the user.
        /// If they have a screen on the stack, then a user has the option of closing all screens
        /// and potentially not seeing the Toast Notification.
        /// </summary>
        public static bool IsUserNotificationVisible
        {
            get
            {
                // Delegates to the view model's static flag; the hub itself keeps no visibility
                // state.
                return UserNotificationViewModel.IsNotificationVisible;
            }
        }
    }
}
