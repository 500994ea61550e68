// Part of the stand-in for Microsoft.Maui.Essentials (whose net10.0 build throws here): the name of a device
// platform, used as a key of the file types a picker offers.
using System;

namespace Microsoft.Maui.Devices
{
    /// <summary>
    /// A device platform; two values are equal when they name the same platform.
    /// </summary>
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string _name;

        private DevicePlatform(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Gets the Android platform.
        /// </summary>
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public bool Equals(DevicePlatform other) => _name == other._name;

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => _name?.GetHashCode() ?? 0;

        public override string ToString() => _name ?? string.Empty;
    }
}
