namespace Mvvm.Core.Notification
{
    /// <summary>
    /// Values increase with severity, from Success (0) to Error (3).
    /// </summary>
    public enum NotificationSeverity
    {
        Success = 0,
        Normal = 1,
        Warning = 2,
        Error = 3,

        /// <summary>
        /// A question put to the user, answered with the notification's actions.
        /// </summary>
        Question = 4
    }
}
