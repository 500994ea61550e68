// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
using System;

namespace SELVEREN.Common.Units
{
    /// <summary>
    /// Converts values between units of the same quantity: lengths through metres, speeds through
    /// metres per second.
    /// </summary>
    public static class UnitConverter
    {
        /// <summary>
        /// Converts the value from one unit to another.
        /// </summary>
        /// <param name="value">The value in the from unit.</param>
        /// <param name="from">The unit of the value.</param>
        /// <param name="to">The unit wanted.</param>
        /// <returns>The value in the to unit.</returns>
        /// <exception cref="InvalidOperationException">The units measure different quantities.</exception>
        public static double ConvertValue(double value, Unit from, Unit to)
        {
            if (from == to)
            {
                return value;
            }

            if (from.Quantity != to.Quantity)
            {
                throw new InvalidOperationException($"Cannot convert {from.LongDisplay} to {to.LongDisplay}");
            }

            return value / from.PerBaseUnit * to.PerBaseUnit;
        }
    }
}
