using System;
using SELVEREN.Common.Core.Units;
using SELVEREN.Common.Units;
using GARRINIX.Geometry;
using Newtonsoft.Json;

namespace GARRINIX.Units
{
    /// <summary>
    /// GeoDistance represents a distance for a geodesic, and provides access to values in a number of units.
    /// Main unit is in meters.
    /// </summary>
    public struct GeoDistance : IEquatable<GeoDistance>, IComparable<GeoDistance>
    {
        // conversion constants
        public const double KILOMETERS_PER_METER = .001;
        public const double YARDS_PER_METER = 1.093613298337;
        public const double FEET_PER_METER = 3.2808399;
        public const double MILES_PER_METER = 0.000621371192;
        public const double NAUTICAL_MILES_PER_METER = 0.000539956803;

        /// <summary>
        /// This is the only stored state. The other unit properties are JsonIgnore, so only Meters
        /// is serialized.
        /// </summary>
        private double _meters;

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="other">The object to compare with the current object. </param><filterpriority>2</filterpriority>
        public bool Equals(GeoDistance other)
        {
            // Exact comparison, unlike == and Equals(object). Here NaN equals NaN, while == treats
            // NaN as unequal.
            return _meters.Equals(other._meters);
        }

        /// <summary>
        /// Constructor with meters.
        /// </summary>
        /// <param name="meters">Distance in meters.</param>
        public GeoDistance(double meters)
        {
            _meters = meters;
        }
        public GeoDistance(GeoDistance src) { _meters = src.Meters; }

        #region Properties units

        /// <summary>
        /// Gets or sets the distance in meters.  This is the default unit for this value.
        /// </summary>
        public double Meters
        {
            get => _meters;
            set => _meters = value;
        }

        /// <summary>
        /// Gets or sets the distance in kilometers.
        /// </summary>
        [JsonIgnore]
        public double Kilometers
        {
            // Every unit property converts to and from the stored meters through UnitConverter on
            // each access.
            get => UnitConverter.ConvertValue(_meters, Unit.Meter, Unit.Kilometer);
            set => _meters = UnitConverter.ConvertValue(value, Unit.Kilometer, Unit.Meter);
        }

        /// <summary>
        /// Gets or sets the distance in feet.
        /// </summary>
        [JsonIgnore]
        public double Feet
        {
            get => UnitConverter.ConvertValue(_meters, Unit.Meter, Unit.Feet);
            set => _meters = UnitConverter.ConvertValue(value, Unit.Feet, Unit.Meter);
        }

        /// <summary>
        /// Gets or sets the distance in yards.
        /// </summary>
        [JsonIgnore]
        public double Yards
        {
            get => UnitConverter.ConvertValue(_meters, Unit.Meter, Unit.Yard);
            set => _meters = UnitConverter.ConvertValue(value, Unit.Yard, Unit.Meter);
        }

        /// <summary>
        /// Gets or sets the distance in miles.
        /// </summary>
        [JsonIgnore]
        public double Miles
        {
            get => UnitConverter.ConvertValue(_meters, Unit.Meter, Unit.Mile);
            set => _meters = UnitConverter.ConvertValue(value, Unit.Mile, Unit.Meter);
        }

        /// <summary>
        /// Gets or sets the distance in nautical miles.
        /// </summary>
        [JsonIgnore]
        public double NauticalMiles
        {
            get => UnitConverter.ConvertValue(_meters, Unit.Meter, Unit.NauticalMile);
            set => _meters = UnitConverter.ConvertValue(value, Unit.NauticalMile, Unit.Meter);
        }

        #endregion

        #region Operators

        public static GeoDistance operator +(GeoDistance d1, GeoDistance d2)
        {
            return new GeoDistance(d1._meters + d2.Meters);
        }

        public static GeoDistance operator -(GeoDistance d1, GeoDistance d2)
        {
            return new GeoDistance(d1._meters - d2.Meters);
        }

        /// <summary>
        /// Multiplying or dividing two distances returns the raw product or quotient of the meters
        /// as a distance, so 2 m times 3 m gives 6. Dividing by zero meters gives infinity or NaN.
        /// </summary>
        public static GeoDistance operator *(GeoDistance d1, GeoDistance d2)
        {
            return new GeoDistance(d1._meters * d2.Meters);
        }

        public static GeoDistance operator /(GeoDistance d1, GeoDistance d2)
        {
            return new GeoDistance(d1._meters / d2.Meters);
        }

        /// <summary>
        /// Comparison method.
        /// </summary>
        /// <param name="d1">The first object.</param>
        /// <param name="d2">The second object.</param>
        /// <returns>True if the first is less than the second.</returns>
        public static bool operator <(GeoDistance d1, GeoDistance d2)
        {
            return d1.Meters < d2.Meters;
        }

        /// <summary>
        /// Comparison method.
        /// </summary>
        /// <param name="d1">The first object.</param>
        /// <param name="d2">The second object.</param>
        /// <returns>True if the first is greater than the second.</returns>
        public static bool operator >(GeoDistance d1, GeoDistance d2)
        {
            return d1.Meters > d2.Meters;
        }

        /// <summary>
        /// Comparison method.
        /// </summary>
        /// <param name="d1">The first object.</param>
        /// <param name="d2">The second object.</param>
        /// <returns>True if the first is less than or equal to the second.</returns>
        public static bool operator <=(GeoDistance d1, GeoDistance d2)
        {
            return d1.Meters <= d2.Meters;
        }

        /// <summary>
        /// Comparison method.
        /// </summary>
        /// <param name="d1">The first object.</param>
        /// <param name="d2">The second object.</param>
        /// <returns>True if the first is greater than or equal to the second.</returns>
        public static bool operator >=(GeoDistance d1, GeoDistance d2)
        {
            return d1.Meters >= d2.Meters;
        }

        /// <summary>
        /// Comparison method.
        /// </summary>
        /// <param name="d1">The first object.</param>
        /// <param name="d2">The second object.</param>
        /// <returns>True if the first is close enough to the second.</returns>
        public static bool operator ==(GeoDistance d1, GeoDistance d2)
        {
            // double.Epsilon is the smallest positive double, so this is true only when the
            // difference is exactly zero. NaN and two equal infinities compare unequal.
            return Math.Abs(d1.Meters - d2.Meters) < double.Epsilon;
        }

        /// <summary>
        /// Comparison method.
        /// </summary>
        /// <param name="d1">The first object.</param>
        /// <param name="d2">The second object.</param>
        /// <returns>True if the first is not close enough to the second.</returns>
        public static bool operator !=(GeoDistance d1, GeoDistance d2)
        {
            // Uses > rather than negating ==, so for NaN both == and != return false.
            return Math.Abs(d1.Meters - d2.Meters) > double.Epsilon;
        }

        #endregion

        /// <summary>
        /// Gets the distance between two points given their lat/lon units.
        /// </summary>
        /// <param name="p1">First point.</param>
        /// <param name="p2">Second point.</param>
        /// <returns>Geodesic distance.</returns>
        public static GeoDistance PointDistance(Point2D p1, Point2D p2)
        {
            return GreatCircle.GetDistance(p1, p2);
        }

        /// <summary>
        /// Matches Equals(GeoDistance), which compares the same double exactly.
        /// </summary>
        public override int GetHashCode()
        {
            return _meters.GetHashCode();
        }

        /// <summary>
        /// Compares this instance with a distance and returns a value indicating whether this instance precedes, follows, or appears in the same position in the sort order as the value of the other parameter.
        /// </summary>
        /// <param name="other">Distance to compare with this instance.</param>
        /// <returns>A 32-bit signed integer that indicates whether this instance precedes, follows, or appears in the same position in the sort order as the value of the other parameter.</returns>
        public int CompareTo(GeoDistance other)
        {
            // double.CompareTo orders NaN before every number.
            return _meters.CompareTo(other._meters);
        }

        /// <summary>
        /// Determines whether the specified System.Object is equal to this distance.
        /// </summary>
        /// <param name="obj">The System.Object to compare with this distance.</param>
        /// <returns>true if the specified System.Object is equal to this distance.</returns>
        public override bool Equals(object obj)
        {
            if (obj is GeoDistance)
                return Math.Abs(Meters - ((GeoDistance)obj).Meters) < double.Epsilon;
            // For any other type ValueType.Equals returns false, since the types differ.
            return base.Equals(obj);
        }

        /// <summary>
        /// Converts the value of this distance to its equivalent string representation.
        /// </summary>
        /// <returns>String representation of value.</returns>
        public override string ToString()
        {
            // Values below 1000 meters, negative ones included, show as meters with two decimals;
            // otherwise as kilometers with three. Example: 1500 shows as 1.500.
            return _meters < 1000 ?
                 $"{Meters:N2} {Unit.Meter.ToShortString()}"
                : $"{Kilometers:N3} {Unit.Kilometer.ToShortString()}";
        }

        /// <summary>
        /// Converts the value of this distance to its equivalent string representation.
        /// </summary>
        /// <param name="units">Converts the string to abide by the default distance unit for units (i.e. meters
        /// or feet).</param>
        /// <returns>String representation of value.</returns>
        public string ToString(UnitSystem units)
        {
            // Imperial: under 1 foot shows whole inches (0.5 ft gives 6), under 2500 feet shows
            // feet with one decimal, and anything more shows miles with two decimals (3000 ft
            // gives 0.57). Metric: under 1 meter shows centimeters (0.5 m gives 50.00), under 1000
            // meters shows meters, and anything more shows kilometers with one decimal, not three
            // as in ToString().
            switch (units)
            {
                case UnitSystem.Imperial:
                    if (Feet < 1) return $"{Feet * 12:N0} {Unit.Inches.ToShortString()}";
                    return Feet < 2500 ? $"{Feet:N1} {Unit.Feet.ToShortString()}" : $"{Miles:N2} {Unit.Mile.ToShortString()}";
                case UnitSystem.Metric:
                    if (Meters < 1) return $"{Meters * 100:N2} {Unit.Centimeters.ToShortString()}";
                    return Meters < 1000 ? $"{Meters:N2} {Unit.Meter.ToShortString()}" : $"{Kilometers:N1} {Unit.Kilometer.ToShortString()}";
                default:
                    // Only Imperial and Metric are handled; any other value throws.
                    throw new ArgumentOutOfRangeException(nameof(units), units, null);
            }
        }
    }
}
