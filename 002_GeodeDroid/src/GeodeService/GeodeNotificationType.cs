namespace Geode.Droid.GeodeService
{
    /// <summary>
    /// The notifications GeodeService posts; each one's value is the request code of its intent.
    /// </summary>
    public enum GeodeNotificationType
    {
        Connect
    }
}
