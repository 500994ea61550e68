/*
 * Holds two settable static handlers, one for toasts and one for user notifications, plus the
 * arguments passed to them: message, caption, severity, and an optional action group that defaults
 * to None.
 */
using System;

namespace GARRINIX
{
    public static class NotificationHelper
    {
        public static EventHandler<NotificationArgs> SendToast { get; set; }
        public static EventHandler<NotificationArgs> SendUser { get; set; }
    }

    public class NotificationArgs : EventArgs
    {
        public NotificationArgs(string message, string caption, Severity severity,
            UserNotificationActionGroup actionGroup = UserNotificationActionGroup.None)
        {
            Message = message;
            Caption = caption;
            Severity = severity;
            ActionGroup = actionGroup;
        }

        public string Message { get; }
        public string Caption { get; }
        public Severity Severity { get; }
        public UserNotificationActionGroup ActionGroup { get; }
    }
}
