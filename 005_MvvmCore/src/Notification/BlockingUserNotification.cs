using System;
using System.Threading;

namespace Mvvm.Core.Notification
{
    /// <summary>
    /// A user notification that lets a background thread block until the user dismisses it or picks
    /// an action.
    /// </summary>
    public sealed class BlockingUserNotification : UserNotification
    {
        /// <summary>
        /// Created unsignalled and never reset, so once set every later Wait returns at once.
        /// </summary>
        private readonly ManualResetEvent _event = new ManualResetEvent(false);

        /// <summary>
        /// Initializes a new instance of the <see cref="BlockingUserNotification"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="severity">The severity.</param>
        /// <param name="priority">The priority.</param>
        public BlockingUserNotification(string message, string caption, NotificationSeverity severity, NotificationPriority priority)
            : base(message, caption, severity, priority)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="BlockingUserNotification"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="severity">The severity.</param>
        public BlockingUserNotification(string message, string caption, NotificationSeverity severity)
            : base(message, caption, severity)
        { }



        #region Static Members Sending Notifications

        /// <summary>
        /// Send a notification that will block the UI until the user responds.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="severity">The severity.</param>
        /// <param name="priority">The priority.</param>
        /// <param name="actions">The actions.</param>
        /// <returns></returns>
        public static BlockingUserNotification Send(string message, string caption, NotificationSeverity severity, NotificationPriority priority, params UserNotificationAction[] actions)
        {
            // Actions are set before Send so the view sees the final action list; an empty array
            // leaves the default "Ok" action in place.
            var notification = new BlockingUserNotification(message, caption, severity, priority);
            notification.SetUserActions(actions);
            notification.Send();
            return notification;
        }

        /// <summary>
        /// Sends the error.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="actions">The actions.</param>
        /// <returns></returns>
        public static BlockingUserNotification SendError(string message, string caption, params UserNotificationAction[] actions)
        {
            return Send(message, caption, NotificationSeverity.Error, NotificationPriority.Normal, actions);
        }

        /// <summary>
        /// Sends the error.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="priority">The priority.</param>
        /// <param name="actions">The actions.</param>
        /// <returns></returns>
        public static BlockingUserNotification SendError(string message, string caption, NotificationPriority priority, params UserNotificationAction[] actions)
        {
            return Send(message, caption, NotificationSeverity.Error, priority, actions);
        }

        public static BlockingUserNotification SendNormal(string message, string caption, params UserNotificationAction[] actions)
        {
            return Send(message, caption, NotificationSeverity.Normal, NotificationPriority.Normal, actions);
        }

        public static BlockingUserNotification SendNormal(string message, string caption, NotificationPriority priority, params UserNotificationAction[] actions)
        {
            return Send(message, caption, NotificationSeverity.Normal, priority, actions);
        }

        public static BlockingUserNotification SendSuccess(string message, string caption, params UserNotificationAction[] actions)
        {
            return Send(message, caption, NotificationSeverity.Success, NotificationPriority.Normal, actions);
        }

        public static BlockingUserNotification SendSuccess(string message, string caption, NotificationPriority priority, params UserNotificationAction[] actions)
        {
            return Send(message, caption, NotificationSeverity.Success, priority, actions);
        }

        public static BlockingUserNotification SendWarning(string message, string caption, params UserNotificationAction[] actions)
        {
            return Send(message, caption, NotificationSeverity.Warning, NotificationPriority.Normal, actions);
        }

        public static BlockingUserNotification SendWarning(string message, string caption, NotificationPriority priority, params UserNotificationAction[] actions)
        {
            return Send(message, caption, NotificationSeverity.Warning, priority, actions);
        }

        #endregion

        #region Public and Protected Methods

        //Public Methods
        public override void Dismiss()
        {
            base.Dismiss();
            SignalWaitHandle();
        }

        /// <summary>
        /// Blocks with no timeout; calling this on the UI thread can hang it if the response must
        /// be handled on that thread.
        /// </summary>
        public void Wait()
        {
            _event.WaitOne();
        }

        /// <summary>
        /// The timeout is in milliseconds; the result of WaitOne is dropped, so callers cannot tell
        /// a timeout from a response.
        /// </summary>
        public void Wait(int timeout)
        {
            _event.WaitOne(timeout);
        }

        public void Wait(TimeSpan timeSpan)
        {
            _event.WaitOne(timeSpan);
        }

        /// <summary>
        /// Signals the wait handle so that waiting callers are released
        /// </summary>
        private void SignalWaitHandle()
        {
            _event.Set();
        }

        /// <summary>
        /// Executing any action releases waiters as well as marking the notification dismissed.
        /// </summary>
        protected override void HandlePostCommandExecution()
        {
            base.HandlePostCommandExecution();
            SignalWaitHandle();
        }

        #endregion
    }
}
