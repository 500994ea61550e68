/*
 * Routes notification hub requests to the Android UI for as long as an instance lives. The
 * constructor subscribes to the hub's user and toast events, and Dispose removes both handlers.
 * Toasts go straight to a snackbar, while user notifications become dialog fragments on
 * MainActivity once it is resumed.
 */
using Android.Content;
using Android.Views;
using AndroidX.Fragment.App;
using AsyncAwaitBestPractices;
using Geode.Droid.AlertDialogs;
using Geode.Droid.Fragments;
using Geode.Droid.Fragments.Dialogs;
using SELVEREN.Common.Logging;
using Mvvm.Core.Notification;
using System;

namespace Geode.Droid
{
    public class DroidNotificationCenter : IDisposable
    {
        #region Constructors

        private readonly ILogger _logger;

        /// <summary>
        /// Handlers are attached to static events, so the hub keeps this instance alive until
        /// Dispose detaches them.
        /// </summary>
        public DroidNotificationCenter()
        {
            NotificationHub.UserNotificationRequest += OnUserNotificationRequest;
            NotificationHub.ToastNotificationRequest += OnToastNotificationRequest;

            _logger = App.IoC.Get<ILogger>();
        }

        #endregion Constructors
        #region Methods

        public void Dispose()
        {
            NotificationHub.UserNotificationRequest -= OnUserNotificationRequest;
            NotificationHub.ToastNotificationRequest -= OnToastNotificationRequest;
        }

        private void OnToastNotificationRequest(object sender, NotificationEventArgs<ToastNotification> e)
        {
            ToastSnackbar.Show(e.Notification, _logger);
        }

        private void OnUserNotificationRequest(object sender, NotificationEventArgs<UserNotification> e)
        {
            // Dialogs are shown on the MainActivity once it is resumed, so a request sent before
            // it exists waits for it. Waiting for resume avoids committing a fragment transaction
            // after the activity state is saved.
            MainActivity.InvokeWhenResumed(() =>
            {
                // Each request opens its own dialog; the shared tag does not stop a second one
                // from being shown.
                var activity = (MainActivity)App.CurrentActivity;
                var fragmentTransaction = activity.SupportFragmentManager.BeginTransaction();
                var dialogFragment = new UserNotificationDialogFragment(e.Notification, _logger);
                dialogFragment.Show(fragmentTransaction, "user_notification_dialog");
            });
        }
        #endregion Methods
    }
}
