namespace Geode.Core.Model
{
    /// <summary>
    /// The folders the app keeps its files in, given by the platform.
    /// </summary>
    public interface ILocations
    {
        /// <summary>
        /// Where captured receiver input is written.
        /// </summary>
        string CaptureInputDataFolder { get; }

        /// <summary>
        /// Where exported waypoint files are written.
        /// </summary>
        string ExportFilesFolder { get; }

        /// <summary>
        /// The app's private data folder (the local store lives here).
        /// </summary>
        string LocalAppDataFolder { get; }

        /// <summary>
        /// A data folder other apps can reach.
        /// </summary>
        string SharedAppDataFolder { get; }
    }
}
