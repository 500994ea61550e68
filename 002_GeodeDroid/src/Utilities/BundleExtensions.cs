/*
 * Writes one value under several keys of an Android Bundle. Each overload mirrors the Bundle
 * method of the same name and calls it once per key, so every listed key ends up holding the same
 * value.
 */
using System.Collections.Generic;
using Android.OS;

namespace Geode.Droid.Utilities
{
    internal static class BundleExtensions
    {
        /// <summary>
        /// An empty key sequence writes nothing. A repeated key just writes the same value again,
        /// and a key already in the bundle is overwritten.
        /// </summary>
        public static void PutBoolean(this Bundle bundle, IEnumerable<string> keys, bool value)
        {
            foreach (var key in keys)
            {
                bundle.PutBoolean(key, value);
            }
        }

        /// <summary>
        /// The same array argument is handed to Bundle for every key.
        /// </summary>
        public static void PutBooleanArray(this Bundle bundle, IEnumerable<string> keys, bool[] value)
        {
            foreach (var key in keys)
            {
                bundle.PutBooleanArray(key, value);
            }
        }

        public static void PutFloat(this Bundle bundle, IEnumerable<string> keys, float value)
        {
            foreach (var key in keys)
            {
                bundle.PutFloat(key, value);
            }
        }

        public static void PutFloatArray(this Bundle bundle, IEnumerable<string> keys, float[] value)
        {
            foreach (var key in keys)
            {
                bundle.PutFloatArray(key, value);
            }
        }

        public static void PutInt(this Bundle bundle, IEnumerable<string> keys, int value)
        {
            foreach (var key in keys)
            {
                bundle.PutInt(key, value);
            }
        }

        public static void PutIntArray(this Bundle bundle, IEnumerable<string> keys, int[] value)
        {
            foreach (var key in keys)
            {
                bundle.PutIntArray(key, value);
            }
        }

        /// <summary>
        /// A null key sequence makes the foreach throw before anything is written.
        /// </summary>
        public static void PutString(this Bundle bundle, IEnumerable<string> keys, string value)
        {
            foreach (var key in keys)
            {
                bundle.PutString(key, value);
            }
        }

        public static void PutStringArray(this Bundle bundle, IEnumerable<string> keys, string[] value)
        {
            foreach (var key in keys)
            {
                bundle.PutStringArray(key, value);
            }
        }
    }
}
