// Part of the plain stand-in for Android, which can't be had here: java.util.UUID.
using System;

namespace Java.Util
{
    /// <summary>
    /// A 128-bit universally unique identifier.
    /// </summary>
    public sealed class UUID : Java.Lang.Object
    {
        private readonly Guid _value;

        private UUID(Guid value)
        {
            _value = value;
        }

        /// <summary>
        /// Parses the standard text form; a malformed one throws IllegalArgumentException.
        /// </summary>
        public static UUID FromString(string name)
        {
            if (!Guid.TryParseExact(name, "D", out var value))
            {
                throw new Java.Lang.IllegalArgumentException("Invalid UUID string: " + name);
            }

            return new UUID(value);
        }

        public override string ToString() => _value.ToString("D");
    }
}
