// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
namespace SELVEREN.Common.Units
{
    /// <summary>
    /// A unit of measure with its short and long display texts. Each unit is one shared instance,
    /// so units compare by reference. Lengths are based on the metre and speeds on the metre per
    /// second, with the factors of GARRINIX GeoDistance.
    /// </summary>
    public class Unit
    {
        private const double KilometersPerMeter = .001;
        private const double YardsPerMeter = 1.093613298337;
        private const double FeetPerMeter = 3.2808399;
        private const double MilesPerMeter = 0.000621371192;
        private const double NauticalMilesPerMeter = 0.000539956803;
        private const double SecondsPerHour = 3600;

        /// <summary>
        /// No unit.
        /// </summary>
        public static readonly Unit None = new Unit(string.Empty, string.Empty, UnitQuantity.None, 1);

        /// <summary>
        /// Meters (m).
        /// </summary>
        public static readonly Unit Meter = new Unit("m", "meters", UnitQuantity.Length, 1);

        /// <summary>
        /// Kilometers (km).
        /// </summary>
        public static readonly Unit Kilometer = new Unit("km", "kilometers", UnitQuantity.Length, KilometersPerMeter);

        /// <summary>
        /// Centimeters (cm).
        /// </summary>
        public static readonly Unit Centimeters = new Unit("cm", "centimeters", UnitQuantity.Length, 100);

        /// <summary>
        /// Feet (ft).
        /// </summary>
        public static readonly Unit Feet = new Unit("ft", "feet", UnitQuantity.Length, FeetPerMeter);

        /// <summary>
        /// Inches (in).
        /// </summary>
        public static readonly Unit Inches = new Unit("in", "inches", UnitQuantity.Length, FeetPerMeter * 12);

        /// <summary>
        /// Yards (yd).
        /// </summary>
        public static readonly Unit Yard = new Unit("yd", "yards", UnitQuantity.Length, YardsPerMeter);

        /// <summary>
        /// Miles (mi).
        /// </summary>
        public static readonly Unit Mile = new Unit("mi", "miles", UnitQuantity.Length, MilesPerMeter);

        /// <summary>
        /// Nautical miles (nmi).
        /// </summary>
        public static readonly Unit NauticalMile = new Unit("nmi", "nautical miles", UnitQuantity.Length, NauticalMilesPerMeter);

        /// <summary>
        /// Meters per second (m/s).
        /// </summary>
        public static readonly Unit MetersPerSecond = new Unit("m/s", "meters per second", UnitQuantity.Speed, 1);

        /// <summary>
        /// Kilometers per hour (km/h).
        /// </summary>
        public static readonly Unit KilometersPerHour = new Unit("km/h", "kilometers per hour", UnitQuantity.Speed, KilometersPerMeter * SecondsPerHour);

        /// <summary>
        /// Feet per second (ft/s).
        /// </summary>
        public static readonly Unit FeetPerSecond = new Unit("ft/s", "feet per second", UnitQuantity.Speed, FeetPerMeter);

        /// <summary>
        /// Miles per hour (mph).
        /// </summary>
        public static readonly Unit MilesPerHour = new Unit("mph", "miles per hour", UnitQuantity.Speed, MilesPerMeter * SecondsPerHour);

        /// <summary>
        /// Knots (kn).
        /// </summary>
        public static readonly Unit Knots = new Unit("kn", "knots", UnitQuantity.Speed, NauticalMilesPerMeter * SecondsPerHour);

        /// <summary>
        /// Degrees (°).
        /// </summary>
        public static readonly Unit Degrees = new Unit("°", "degrees", UnitQuantity.Angle, 1);

        private Unit(string shortDisplay, string longDisplay, UnitQuantity quantity, double perBaseUnit)
        {
            ShortDisplay = shortDisplay;
            LongDisplay = longDisplay;
            Quantity = quantity;
            PerBaseUnit = perBaseUnit;
        }

        /// <summary>
        /// Gets the abbreviation, such as "m".
        /// </summary>
        public string ShortDisplay { get; }

        /// <summary>
        /// Gets the full name, such as "meters".
        /// </summary>
        public string LongDisplay { get; }

        /// <summary>
        /// Gets what the unit measures.
        /// </summary>
        internal UnitQuantity Quantity { get; }

        /// <summary>
        /// Gets how many of this unit make one base unit (metre, metre per second, degree).
        /// </summary>
        internal double PerBaseUnit { get; }

        /// <summary>
        /// Gets the abbreviation, such as "m".
        /// </summary>
        public string ToShortString()
        {
            return ShortDisplay;
        }

        /// <summary>
        /// Gets the full name, such as "meters".
        /// </summary>
        public string ToLongString()
        {
            return LongDisplay;
        }
    }
}
