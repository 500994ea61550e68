/*
 * Priority levels for notifications; High has the lowest numeric value, 0.
 */
namespace Mvvm.Core.Notification
{
    public enum NotificationPriority
    {
        High = 0,
        Normal = 1,
        Low = 2
    }
}
