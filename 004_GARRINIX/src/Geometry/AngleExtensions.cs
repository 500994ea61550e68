using System;

namespace GARRINIX.Geometry
{
    /// <summary>
    /// Conversions between degrees and radians.
    /// </summary>
    public static class AngleExtensions
    {
        /// <summary>
        /// Converts an angle in degrees to radians.
        /// </summary>
        public static double ToRadians(this double degrees)
        {
            return degrees * (Math.PI / 180.0);
        }

        /// <summary>
        /// Converts an angle in radians to degrees.
        /// </summary>
        public static double ToDegrees(this double radians)
        {
            return radians * (180.0 / Math.PI);
        }
    }
}
