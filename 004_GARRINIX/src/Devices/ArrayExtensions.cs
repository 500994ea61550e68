using System;

namespace GARRINIX.Devices
{
    /// <summary>
    /// Slicing of arrays of receiver data.
    /// </summary>
    public static class ArrayExtensions
    {
        /// <summary>
        /// Copies <paramref name="length"/> elements starting at <paramref name="index"/> into a new array.
        /// </summary>
        public static T[] SubArray<T>(this T[] data, int index, int length)
        {
            var result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }
    }
}
