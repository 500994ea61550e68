namespace Geode.Core.IoC
{
    /// <summary>
    /// The platform the app is running on, as reported by <see cref="IGeodePlatformServices.Platform"/>.
    /// </summary>
    public enum PlatformType
    {
        Droid
    }
}
