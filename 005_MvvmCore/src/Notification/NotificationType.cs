/*
 * Names the two notification kinds a caller can choose, Toast or User.
 */
namespace Mvvm.Core.Notification
{
    public enum NotificationType
    {
        Toast,
        User
    }
}
