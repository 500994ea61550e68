// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
using System;

namespace SELVEREN.Common.Units
{
    /// <summary>
    /// A value with its unit. The value may be a number or text; a null unit means no unit.
    /// </summary>
    public class UnitValue
    {
        private readonly Unit _unit;

        /// <summary>
        /// Creates a value in the given unit.
        /// </summary>
        /// <param name="value">The value, a number or text.</param>
        /// <param name="unit">Its unit, or null for none.</param>
        public UnitValue(object value, Unit unit = null)
        {
            Value = value;
            _unit = unit;
        }

        /// <summary>
        /// Gets the value as given.
        /// </summary>
        public object Value { get; }

        /// <summary>
        /// Converts the value into the given unit.
        /// </summary>
        /// <param name="unit">The unit wanted.</param>
        /// <returns>A new value in that unit.</returns>
        public UnitValue ConvertTo(Unit unit)
        {
            return new UnitValue(UnitConverter.ConvertValue(ToDouble(), _unit ?? Unit.None, unit), unit);
        }

        /// <summary>
        /// Gets the value as a number; text is read in the current culture.
        /// </summary>
        public double ToDouble()
        {
            return Convert.ToDouble(Value);
        }
    }
}
