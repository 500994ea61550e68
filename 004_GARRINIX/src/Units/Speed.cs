using System;
using SELVEREN.Common.Units;
using GARRINIX.Properties;
using Newtonsoft.Json;

namespace GARRINIX.Units
{
    /// <summary>
    /// Stores meters per second only. The other units convert on each access, and only
    /// MetersPerSecond is serialized.
    /// </summary>
    public struct Speed
    {
        private double _ms;

        public Speed(Speed src) { _ms = src._ms; }
        public Speed(double? metersPerSecond)
        {
            // A null speed becomes zero.
            _ms = metersPerSecond.HasValue ? metersPerSecond.Value : 0; 
        }

        /// <summary>
        /// Gets or sets the kilometers per hour.
        /// </summary>
        [JsonIgnore]
        public double KilometersPerHour
        {
            get => UnitConverter.ConvertValue(_ms, Unit.MetersPerSecond, Unit.KilometersPerHour);
            set => _ms = UnitConverter.ConvertValue(value, Unit.KilometersPerHour, Unit.MetersPerSecond);
        }

        /// <summary>
        /// Gets or sets the meters per second.  This is the default unit type.
        /// </summary>
        public double MetersPerSecond 
        { 
            get => _ms;
            set => _ms = value; 
        }

        /// <summary>
        /// Gets or sets the feet per second.  
        /// </summary>
        [JsonIgnore]
        public double FeetPerSecond
        {
            get => UnitConverter.ConvertValue(_ms, Unit.MetersPerSecond, Unit.FeetPerSecond);
            set => _ms = UnitConverter.ConvertValue(value, Unit.FeetPerSecond, Unit.MetersPerSecond);
        }

        /// <summary>
        /// Gets or sets the miles per hour.  
        /// </summary>
        [JsonIgnore]
        public double MilesPerHour
        {
            get => UnitConverter.ConvertValue(_ms, Unit.MetersPerSecond, Unit.MilesPerHour);
            set => _ms = UnitConverter.ConvertValue(value, Unit.MilesPerHour, Unit.MetersPerSecond);
        }

        /// <summary>
        /// Gets or sets the knots.  
        /// </summary>
        [JsonIgnore]
        public double Knots
        {
            get => UnitConverter.ConvertValue(_ms, Unit.MetersPerSecond, Unit.Knots);
            set => _ms = UnitConverter.ConvertValue(value, Unit.Knots, Unit.MetersPerSecond);
        }

        public static Speed operator +(Speed d1, Speed d2)
        {
            return new Speed(d1.MetersPerSecond + d2.MetersPerSecond);
        }

        public static Speed operator -(Speed d1, Speed d2)
        {
            return new Speed(d1.MetersPerSecond - d2.MetersPerSecond);
        }

        /// <summary>
        /// Products and quotients of two speeds are raw m/s arithmetic: 2 m/s times 3 m/s gives 6
        /// m/s. Dividing by zero gives infinity or NaN.
        /// </summary>
        public static Speed operator *(Speed d1, Speed d2)
        {
            return new Speed(d1.MetersPerSecond * d2.MetersPerSecond);
        }

        public static Speed operator /(Speed d1, Speed d2)
        {
            return new Speed(d1.MetersPerSecond / d2.MetersPerSecond);
        }

        /// <summary>
        /// Comparison method.
        /// </summary>
        /// <param name="d1">The first object.</param>
        /// <param name="d2">The second object.</param>
        /// <returns>True if the first is less than the second.</returns>
        public static bool operator <(Speed d1, Speed d2)
        {
            return d1._ms < d2._ms;
        }

        /// <summary>
        /// Comparison method.
        /// </summary>
        /// <param name="d1">The first object.</param>
        /// <param name="d2">The second object.</param>
        /// <returns>True if the first is greater than the second.</returns>
        public static bool operator >(Speed d1, Speed d2)
        {
            return d1._ms > d2._ms;
        }

        /// <summary>
        /// Comparison method.
        /// </summary>
        /// <param name="d1">The first object.</param>
        /// <param name="d2">The second object.</param>
        /// <returns>True if the first is less than or equal to the second.</returns>
        public static bool operator <=(Speed d1, Speed d2)
        {
            return d1._ms <= d2._ms;
        }

        /// <summary>
        /// Comparison method.
        /// </summary>
        /// <param name="d1">The first object.</param>
        /// <param name="d2">The second object.</param>
        /// <returns>True if the first is greater than or equal to the second.</returns>
        public static bool operator >=(Speed d1, Speed d2)
        {
            return d1._ms >= d2._ms;
        }

        /// <summary>
        /// Comparison method.
        /// </summary>
        /// <param name="d1">The first object.</param>
        /// <param name="d2">The second object.</param>
        /// <returns>True if the first is close enough to the second.</returns>
        public static bool operator ==(Speed d1, Speed d2)
        {
            // Exact comparison with no tolerance. NaN is unequal to itself here, and != returns
            // true for it.
            return d1._ms == d2._ms;
        }

        /// <summary>
        /// Comparison method.
        /// </summary>
        /// <param name="d1">The first object.</param>
        /// <param name="d2">The second object.</param>
        /// <returns>True if the first is not close enough to the second.</returns>
        public static bool operator !=(Speed d1, Speed d2)
        {
            return !(d1._ms == d2._ms);
        }

        /// <summary>
        /// Gets the hash code for this object.
        /// </summary>
        /// <returns>Integer hash code.</returns>
        public override int GetHashCode()
        {
            // Consistent with == and Equals, which compare the same double exactly.
            return _ms.GetHashCode();
        }

        /// <summary>
        /// Determines whether the speed equals the other object.
        /// </summary>
        /// <param name="obj">The System.Object to compare with this speed.</param>
        /// <returns>true if the specified System.Object is equal to this speed.</returns>
        public override bool Equals(object obj)
        {
            if (obj is Speed)
                return _ms == ((Speed)obj)._ms;
            // For any other type ValueType.Equals returns false, since the types differ.
            return base.Equals(obj);
        }

        /// <summary>
        /// Converts the value of this speed to its equivalent string representation.
        /// </summary>
        /// <returns>String representation of value.</returns>
        public override string ToString()
        {
            // Above 5 m/s (18 km/h) the speed is formatted in kilometers per hour, and at or below
            // that in meters per second. Example: 5.5 m/s is formatted as 19.8 km/h, while exactly
            // 5 stays in m/s.
            return _ms > 5 ?
                string.Format(Resources.KphFormat, KilometersPerHour)
                : string.Format(Resources.MeterPerSecondFormat, MetersPerSecond);
        }

        /// <summary>
        /// Converts the current speed into the desired unit.
        /// </summary>
        /// <param name="to">The destination unit.</param>
        /// <returns>The value of the converted unit.</returns>
        public double ToUnit(Unit to)
        {
            // Only these five units are supported; any other unit throws
            // InvalidOperationException.
            if (to.Equals(Unit.KilometersPerHour)) return KilometersPerHour;
            if (to.Equals(Unit.MilesPerHour)) return MilesPerHour;
            if (to.Equals(Unit.FeetPerSecond)) return FeetPerSecond;
            if (to.Equals(Unit.MetersPerSecond)) return MetersPerSecond;
            if (to.Equals(Unit.Knots)) return Knots;
            throw new InvalidOperationException(Resources.InvalidUnitForSpeed);
        }
    }
}
