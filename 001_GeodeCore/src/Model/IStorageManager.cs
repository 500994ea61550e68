using SELVEREN.Common.Logging;

namespace Geode.Core.Model
{
    /// <summary>
    /// Gives access to the app's local store and its folders.
    /// </summary>
    public interface IStorageManager
    {
        /// <summary>
        /// The local store.
        /// </summary>
        IDataStorage Local { get; }

        /// <summary>
        /// The app's folders.
        /// </summary>
        ILocations Locations { get; }

        /// <summary>
        /// The logger storage problems are written to.
        /// </summary>
        ILogger Logger { get; }
    }
}
