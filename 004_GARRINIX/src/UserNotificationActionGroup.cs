/*
 * Groups of user notification actions, with None as zero.
 */
namespace GARRINIX
{
    public enum UserNotificationActionGroup
    {
        None = 0,
        NtripConfiguration
    }
}
