/*
 * Loads a JSON data store from Geode.json in the local app-data folder the first time Local is
 * read, then returns that cached instance. A missing or unreadable file gives a new empty store,
 * and either way the store gets a delegate for finding its file path.
 */
using System;
using System.IO;
using SELVEREN.Common.Logging;
using Newtonsoft.Json;

namespace Geode.Core.Model
{
    public class StorageManager : IStorageManager
    {
        public const string FileName = "Geode.json";

        private IDataStorage _fileStore;

        public StorageManager(ILocations locations, ILogger logger)
        {
            Locations = locations;
            Logger = logger;
        }

        public IDataStorage Local => _fileStore ?? (_fileStore = LoadFileStore());

        /// <inheritdoc />
        public ILocations Locations { get; }

        /// <inheritdoc />
        public ILogger Logger { get; }

        protected string StoragePath => GetStorageFilepath();

        private string GetStorageFilepath()
        {
            return Path.Combine(Locations.LocalAppDataFolder, FileName);
        }

        /// <summary>
        ///     Loads the file store.
        /// </summary>
        /// <returns></returns>
        private IDataStorage LoadFileStore()
        {
            try
            {
                if (File.Exists(StoragePath))
                {
                    var json = File.ReadAllText(StoragePath);
                    var store = JsonConvert.DeserializeObject<FileDataStore>(json);
                    // A delegate can't come from JSON, so it is set after deserializing; it
                    // recomputes the path on each call.
                    store.GetFilePath = GetStorageFilepath;

                    return store;
                }
            }
            catch (Exception e)
            {
                // Any read or parse failure, including a "null" document that makes the line above
                // throw, is logged as a warning and falls through to an empty store.
                Logger.Warn(e.Message, e);
            }

            return new FileDataStore
            {
                GetFilePath = GetStorageFilepath
            };
        }
    }

}
