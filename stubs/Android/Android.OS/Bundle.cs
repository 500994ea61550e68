// Part of the plain stand-in for Android, which can't be had here: a bundle, values kept by key.
using System.Collections.Generic;

namespace Android.OS
{
    /// <summary>
    /// Values by key; a getter gives the type's default when the key holds nothing of that type.
    /// </summary>
    public sealed class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void PutBoolean(string key, bool value) => _values[key] = value;

        public void PutBooleanArray(string key, bool[] value) => _values[key] = value;

        public void PutFloat(string key, float value) => _values[key] = value;

        public void PutFloatArray(string key, float[] value) => _values[key] = value;

        public void PutInt(string key, int value) => _values[key] = value;

        public void PutIntArray(string key, int[] value) => _values[key] = value;

        public void PutString(string key, string value) => _values[key] = value;

        public void PutStringArray(string key, string[] value) => _values[key] = value;

        public bool[] GetBooleanArray(string key) => Get<bool[]>(key);

        public float GetFloat(string key) => Get<float>(key);

        public int GetInt(string key) => Get<int>(key);

        public int[] GetIntArray(string key) => Get<int[]>(key);

        public string GetString(string key) => Get<string>(key);

        private T Get<T>(string key) => _values.TryGetValue(key, out var value) && value is T typed ? typed : default;
    }
}
