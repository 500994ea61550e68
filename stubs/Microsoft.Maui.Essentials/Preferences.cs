// Part of the stand-in for Microsoft.Maui.Essentials (whose net10.0 build throws here): the app's preferences, which
// outlive the process. They are kept as JSON in preferences.json in the app's files folder (Context.FilesDir).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Microsoft.Maui.Storage
{
    public static class Preferences
    {
        private static readonly object _lock = new object();

        private static string FilePath => Path.Combine(Android.App.Application.Context.FilesDir.Path, "preferences.json");

        /// <summary>
        /// Tells whether a value is kept under the key.
        /// </summary>
        public static bool ContainsKey(string key)
        {
            lock (_lock)
            {
                return Load().ContainsKey(key);
            }
        }

        /// <summary>
        /// Gets the value kept under the key, or the default value when there is none.
        /// </summary>
        public static T Get<T>(string key, T defaultValue)
        {
            lock (_lock)
            {
                return Load().TryGetValue(key, out var value) ? value.Deserialize<T>() : defaultValue;
            }
        }

        /// <summary>
        /// Keeps the value under the key, replacing any value kept there, and writes the file at once.
        /// </summary>
        public static void Set<T>(string key, T value)
        {
            lock (_lock)
            {
                var values = Load();
                values[key] = JsonSerializer.SerializeToElement(value);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
            }
        }

        private static Dictionary<string, JsonElement> Load()
        {
            var path = FilePath;
            return File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
                : new Dictionary<string, JsonElement>();
        }
    }
}
