/*
 * Keeps application settings, the last connected device and a string key/value map as one JSON
 * document at the path that GetFilePath returns. Every change goes through one of the Save
 * overloads, SaveAppSettings or SetLastDevice. Each updates the in-memory state and then rewrites
 * the whole file by serializing this object, so GetFilePath must be set before the first change.
 * Values saved through the object overload are stored as JSON text and read back with Get<T>. An
 * IOException during the write shows a blocking warning, but the in-memory change is kept.
 */
using SELVEREN.Common;
using SELVEREN.Common.Logging;
using GARRINIX.Devices;
using GARRINIX.Devices.Configurations;
using GARRINIX.Devices.Hemisphere;
using Mvvm.Core.Notification;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Xml.Serialization;
using Geode.Core.Properties;

namespace Geode.Core.Model
{
    public class FileDataStore : IDataStorage, ISettingStore
    {
        private Dictionary<string, string> _settings;
        public AppSettings AppSettings { get; set; }

        /// <summary>
        /// Excluded so that serializing this object in Save does not try to write the delegate into
        /// the file.
        /// </summary>
        [JsonIgnore]
        public Func<string> GetFilePath { get; set; }

        public SerialDeviceInfo LastDevice { get; set; }

	    /// <summary>
	    /// Created on first use, so Get and Save never meet a null map, even when a loaded document
	    /// had no Settings entry.
	    /// </summary>
	    public Dictionary<string, string> Settings { get { return _settings ?? (_settings = new Dictionary<string, string>()); } set { _settings = value; } }

	    public string Get(string setting)
        {
            if (Settings.ContainsKey(setting))
            {
                return Settings[setting];
            }
            // A missing key gives null instead of throwing.
            return null;
        }

        public T Get<T>(string setting)
        {
            // Reads a value written by Save(string, object), which stored it as JSON text.
            return JsonConvert.DeserializeObject<T>(Get(setting));
        }

        public AppSettings GetAppSettings()
        {
            return AppSettings;
        }

        public IDeviceInfo GetLastDeviceInfo()
        {
            return LastDevice;
        }

        public void Save(string setting, string value)
        {
            Settings[setting] = value;
            Save();
        }


        public void Save(string setting, object value)
        {
            // Stores the value as JSON text, e.g. the number 5 is stored as "5", so Get<T> can
            // rebuild it.
            Settings[setting] = JsonConvert.SerializeObject(value);
            Save();
        }

        private void Save()
        {
            // The path is asked for on every save, so a change in what the delegate returns sends
            // later writes elsewhere.
            var filePath = GetFilePath.Invoke();
            var directory = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            var json = JsonConvert.SerializeObject(this);
            try
            {
                File.WriteAllText(filePath, json);
            }
            catch (IOException)
            {
                var task = BlockingUserNotification.SendWarning(Resources.FileDataStore_Save_Save_was_unsuccessful_due_to_file_being_inaccessible__Please_try_again_, Resources.FileDataStore_Save_Save_Unsuccessful);

                // Blocks the calling thread until the user dismisses the warning. The save is not
                // tried again.
                task.Wait();
            }
        }


        public void SaveAppSettings(AppSettings appSettings)
        {
            AppSettings = appSettings;
            Save();
        }

        public void SetLastDevice(IDeviceInfo device)
        {
            LastDevice = SerialDeviceInfo.Convert(device);
            Save();
        }

    }
}
