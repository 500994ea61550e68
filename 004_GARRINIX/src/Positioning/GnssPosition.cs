/*
 * Represents a GNSS fix as a Point3D whose X, Y and Z carry longitude, latitude and sea-level
 * altitude, along with fix metadata, timing and accuracy. A position can be built from raw values,
 * from NMEA-style ddmm.mmmm and dddmm.mmmm strings, or by copying another position. Average merges
 * a collection into one synthetic fix. Receive time, a stopwatch and a stored offset work together
 * so GetElapsedTime can report a fix's age without reading the wall clock again. The static
 * ToString and TryParse turn one coordinate into text and back using D/M/S/I patterns, and the
 * instance ToString overloads apply them to latitude and longitude.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using GARRINIX.Geometry;
using GARRINIX.Properties;
using GARRINIX.Units;
using Newtonsoft.Json;
using Formatting = Newtonsoft.Json.Formatting;

namespace GARRINIX.Positioning
{
    ///<summary>
    /// Describes a physical position in global space. The three standard 
    /// axes (X, Y, and Z) are latitude, longitude, and altitude, respectively. 
    ///</summary>
    /// <remarks>
    /// Altitude can be in any measurement including WGS-84, MSL, or some regional 
    /// survey system.
    /// 
    /// In general, it is only acceptable to compare two GnssPosition classes or their 
    /// values if they are in the same coordinate system. While it is possible to convert 
    /// between WGS 84 and NAD 83 or projected spaces and vice versa, those operations 
    /// are outside the scope of this model, and easily handled by outside, third-party 
    /// components.
    /// </remarks>
    [JsonObject(MemberSerialization.OptIn)]
    public class GnssPosition : Point3D
    {
        /// <summary>
        /// Added to the minutes value in the static formatter so that a minute count landing just
        /// below a whole number floors up to that number rather than one below it.
        /// </summary>
        public static readonly decimal Epsilon = 0.00000000005M;
        /// <summary>
        /// Direction letters that TryParse accepts as an indicator when the format contains I: four
        /// fixed Latin letters plus the localized abbreviations from Resources. Matching is against
        /// the whole pending run of unrecognized characters and is case-sensitive, because
        /// List.Contains uses default string equality.
        /// </summary>
        private static readonly List<string> ValidDirectionIndicators = new List<string> { "N", "S", "E", "W", Resources.Abr_N, Resources.Abr_E, Resources.Abr_S, Resources.Abr_W };
        /// <summary>
        /// Characters allowed in a format pattern, compared one at a time as one-character strings.
        /// Because the list is static readonly, it captures the decimal separator of whichever
        /// culture is current when the type is first initialized.
        /// </summary>
        private static readonly List<string> ValidFormatCharacters = new List<string>
        {
            "D",
            "M",
            "S",
            ".",
            "I",
            " ",
            "°",
            Environment.NewLine,
            CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator
        };

        #region FIELDS

        /// <summary>
        /// When this position was created or last updated, always stored in UTC. If it's null, no date and 
        /// time were encoded when the class instance was created.
        /// </summary>
        [JsonProperty(PropertyName = "timeStamp")]
        private DateTime? _timeStamp;

        /// <summary>
        /// Starts when the instance is constructed and is restarted by the ReceiveTime setter;
        /// GetElapsedTime adds its elapsed ticks to _receiveTimeOffset. It is not opted in to JSON,
        /// so only the receive time and offset are serialized.
        /// </summary>
        private readonly Stopwatch _stopWatch = Stopwatch.StartNew();

        /// <summary>
        /// Wall-clock UTC moment the fix was received, set to DateTime.UtcNow by the NMEA
        /// constructor or through ReceiveTime. While it is non-null, GetElapsedTime uses the
        /// stopwatch path.
        /// </summary>
        [JsonProperty(PropertyName = "receivedTime")]
        private DateTime? _receiveTime;
        /// <summary>
        /// How far in the past the assigned receive time already was when ReceiveTime was set,
        /// computed as now minus the value. It stays zero until the setter runs with a non-null
        /// value.
        /// </summary>
        [JsonProperty(PropertyName = "receiveTimeOffset")]
        private TimeSpan _receiveTimeOffset;

        #endregion

        #region PUBLIC PROPERTIES

        /// <summary>
        /// Default pattern for the parameterless ToString: whole degrees, the decimal separator,
        /// then nine fractional digits of degrees, applied to both latitude and longitude. A
        /// latitude of 48.1173 gives 48, the separator, 117300000 and a degree sign.
        /// </summary>
        public const string StringFormat = "DD.DDDDDDDDD";

        /// <summary>
        /// Construct an position with only latitude, longitude, and altitude values.
        /// </summary>
        /// <param name="latitude">Latitude value</param>
        /// <param name="longitude">Longitude value</param>
        /// <param name="altitude">Altitude value</param>
        public GnssPosition(double latitude, double longitude, double altitude)
            : this(null, latitude, longitude, altitude)
        {
        }

        /// <summary>
        /// Construct an position with only latitude, longitude, and altitude values.
        /// </summary>
        /// <param name="latitude">Latitude value</param>
        /// <param name="longitude">Longitude value</param>
        /// <param name="altitude">Altitude value</param>
        public GnssPosition(DateTime? utcTime, double latitude, double longitude, double altitude)
            : base(longitude, latitude, altitude)
        {
            // The base call passes longitude first because X holds longitude and Y holds latitude.
            // TimeStamp goes through its setter, so a non-UTC value is converted. Accuracy starts
            // as GnssPositionAccuracy.Empty rather than the null left by the parameterless
            // constructor.
            TimeStamp = utcTime;
            SeaLevelAltitude = altitude;
            Accuracy = GnssPositionAccuracy.Empty;
        }

        /// <summary>
        /// Constructs a position from raw NMEA data for GLL sentence types. Use ParseUtility to 
        /// convert the NMEA strings into meaningful objects before calling this method.
        /// </summary>
        /// <param name="utcTime">UTC time from the sentence</param>
        /// <param name="latitude">The latitude string from the NMEA sentence</param>
        /// <param name="longitude">The longitude string from the NMEA sentence</param>
        /// <param name="northSouth">Use the ParseCardinalIndicatorValue from the parse utility for this object</param>
        /// <param name="eastWest">Use the ParseCardinalIndicatorValue from the parse utility for this object</param>
        /// <param name="altitude">The altitude above sea level of the position - use the x value of the x,y,z coordinate</param>
        public GnssPosition(DateTime utcTime, string latitude, string longitude, Direction northSouth, Direction eastWest, double altitude)
        {
            // This constructor implicitly runs the parameterless base constructor, so coordinates
            // are only set further down. TimeStamp and Accuracy are assigned first so they hold
            // even when the strings are too short and the method returns early.
            TimeStamp = utcTime;
            SeaLevelAltitude = altitude;
            Accuracy = GnssPositionAccuracy.Empty;

            // Latitude needs at least two degree digits and longitude three. Shorter input leaves
            // the coordinates as the base constructor set them and _receiveTime null, so
            // GetElapsedTime falls back to TimeStamp. Strings long enough but not numeric still
            // throw from Convert.
            if (latitude.Length < 2 || longitude.Length < 3)
            {
                // Don't want to throw an exception here, because we don't want to disrupt any Gnss monitors.
                return;
            }

            // Set directly rather than through ReceiveTime, so _receiveTimeOffset stays zero and
            // the stopwatch started at construction measures this fix's age.
            _receiveTime = DateTime.UtcNow;

            // For ddmm.mmmm / dddmm.mmmm
            int latDegrees = Convert.ToInt32(latitude.Substring(0, 2), CultureInfo.InvariantCulture);
            // The first two characters are whole degrees and the rest are decimal minutes, parsed
            // with the invariant culture so a period is always the separator. For 4807.038 this
            // gives 48 degrees and 7.038 minutes.
            double latMinutes = Convert.ToDouble(latitude.Substring(2), CultureInfo.InvariantCulture);

            // Longitude uses three degree digits, so 01131.000 gives 11 degrees and 31.000
            // minutes.
            int lonDegrees = Convert.ToInt32(longitude.Substring(0, 3), CultureInfo.InvariantCulture);
            double lonMinutes = Convert.ToDouble(longitude.Substring(3), CultureInfo.InvariantCulture);

            // Converted to decimal degrees: 48 + 7.038 / 60 = 48.1173, and 11 + 31 / 60 ≈
            // 11.516667. Both values stay positive until the direction checks below.
            Latitude = DegreesMinutesToDecimal(latDegrees, latMinutes);
            Longitude = DegreesMinutesToDecimal(lonDegrees, lonMinutes);

            // The sign comes only from the direction arguments, never from the strings. Any value
            // other than South keeps latitude positive, and any value other than West keeps
            // longitude positive.
            if (northSouth == Direction.South)
                Latitude *= -1;

            if (eastWest == Direction.West)
                Longitude *= -1;
        }

        /// <summary>
        /// Constructs a position from another position
        /// </summary>
        /// <param name="geoPosition">A geoposition to copy</param>
        public GnssPosition(GnssPosition geoPosition)
        {
            // copy
            InitializeFromGeoPosition(geoPosition);
        }

        /// <summary>
        /// Constructs an empty position
        /// </summary>
        public GnssPosition()
        {
        }

        /// <summary>
        /// Dilution and estimated-error data for the fix. The parameterless constructor leaves it
        /// null; Average and GetGnssQualityColor check for null before reading it.
        /// </summary>
        public GnssPositionAccuracy Accuracy { get; set; }

        /// <summary>
        /// Age in seconds of the differential correction data (GGA/GNS); null if not available.
        /// </summary>
        public double? AgeOfDifferentialCorrection { get; set; }

        /// <summary>
        /// Differential reference station ID (GGA/GNS); null if not available.
        /// </summary>
        public int? DifferentialReferenceStationId { get; set; }

        /// <summary>
        /// Average treats FixQuality and FixType as integers and takes the ceiling of their mean,
        /// so the enums' underlying numeric values matter.
        /// </summary>
        public FixQuality FixQuality { get; set; }

        public FixType FixType { get; set; }

        public double? GeoidalAltitude { get; set; }

        /// <summary>
        /// Latitude in decimal degrees.
        /// </summary>
        public double Latitude
        {
            get { return Y; }
            set { Y = value; }
        }

        /// <summary>
        /// Longitude in decimal degrees.
        /// </summary>
        public double Longitude
        {
            get { return X; }
            set { X = value; }
        }

        /// <summary>
        /// Magnetic heading of position in degrees.
        /// </summary>
        public double? MagneticHeading { get; set; }

        /// <summary>
        /// Average keeps the largest count seen across positions rather than a mean.
        /// </summary>
        public int SatellitesInFix { get; set; }

        /// <summary>
        /// Altitude in AMSL units.
        /// </summary>
        public double SeaLevelAltitude
        {
            get { return Z; }
            set { Z = value; }
        }

        /// <summary>
        /// Null when no speed is known. Average skips null speeds, and both Equals and GetHashCode
        /// include this value.
        /// </summary>
        public Speed? Speed { get; set; }

        /// <summary>
        /// The moment in UTC of position fix.
        /// </summary>
        public DateTime? TimeStamp
        {
            get { return _timeStamp; }
            [DebuggerStepThrough]
            set
            {
                // A Local value is converted by the local offset, and ToUniversalTime treats an
                // Unspecified one as local time. Null and UTC values are stored unchanged, which
                // keeps ClockOffset and GetElapsedTime comparing UTC with UTC.
                if (value != null && value.Value.Kind != DateTimeKind.Utc)
                {
                    // Convert to UTC
                    value = value.Value.ToUniversalTime();
                }
                _timeStamp = value;
            }
        }

        public DateTime? ReceiveTime
        {
            get { return _receiveTime; }
            set
            {
                // Now is captured just before the restart so the offset and the stopwatch share
                // one starting point. If the assigned receive time is two seconds in the past,
                // GetElapsedTime called three seconds later returns about five seconds.
                DateTime now = DateTime.UtcNow;
                _stopWatch.Restart();
                _receiveTime = value;

                if (value != null)
                {
                    // Setting null clears the receive time but leaves the previous offset in
                    // place. The old offset is ignored until a non-null value is set again,
                    // because GetElapsedTime checks _receiveTime first.
                    _receiveTimeOffset = now - value.Value;
                }
            }
        }

        public TimeSpan GetElapsedTime()
        {
            // Receive time takes precedence over TimeStamp. The result is the stopwatch ticks
            // since the last ReceiveTime assignment (or since construction) plus the stored
            // offset.
            if (_receiveTime != null)
            {
                return TimeSpan.FromTicks(_stopWatch.Elapsed.Ticks + _receiveTimeOffset.Ticks);
            }

            // Without a receive time, age is measured from the fix time itself. That figure also
            // includes any clock difference between the receiver and this machine.
            if (TimeStamp != null)
            {
                return DateTime.UtcNow - TimeStamp.Value;
            }

            // Callers must set ReceiveTime or TimeStamp first; a position with neither throws
            // here.
            throw new InvalidOperationException("No Receive time set to compute elapsed time");
        }

        /// <summary>
        /// True heading of position in degrees.
        /// </summary>
        public double? TrueHeading { get; set; }

        /// <summary>
        /// Calculate the difference between the receive time and the time in the NMEA (or whatever input stream) sentence.
        /// </summary>
        public TimeSpan? ClockOffset
        {
            get
            {
                // Positive when the position arrived after the time encoded in the sentence.
                // TimeStamp is normalized to UTC by its setter, while ReceiveTime is stored as
                // assigned.
                if (TimeStamp == null || ReceiveTime == null) return null;
                return ReceiveTime.Value - TimeStamp.Value;
            }
        }
        #endregion

        protected bool Equals(GnssPosition other)
        {
            // Identity comparison: the base comparison first, then latitude, longitude, speed and
            // timestamp. Fix type, fix quality, headings, accuracy and receive time are not
            // compared here; AreEquivalent adds those.
            if (!base.Equals(other))
            {
                return false;
            }

            if (!Latitude.Equals(other.Latitude))
            {
                return false;
            }

            if (!Longitude.Equals(other.Longitude))
            {
                return false;
            }

            if (!Speed.Equals(other.Speed))
            {
                return false;
            }

            if (!TimeStamp.Equals(other.TimeStamp))
            {
                return false;
            }

            return true;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact runtime types must match, so a subclass instance never equals a plain
            // GnssPosition, even with identical values.
            if (obj.GetType() != GetType()) return false;
            return Equals((GnssPosition)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Mixes the same members that Equals compares, so equal positions hash alike.
                // Unchecked lets the multiply by 397 wrap on overflow instead of throwing.
                int hashCode = base.GetHashCode();
                hashCode = (hashCode * 397) ^ Longitude.GetHashCode();
                hashCode = (hashCode * 397) ^ Latitude.GetHashCode();
                hashCode = (hashCode * 397) ^ Speed.GetHashCode();
                hashCode = (hashCode * 397) ^ TimeStamp.GetHashCode();
                return hashCode;
            }
        }

        ///<summary>
        /// Quantitative equality between two positions.
        ///</summary>
        /// <remarks>
        /// This determines if two positions are identical. It does not describe 
        /// whether two positions are in the same location, or are equivalent in 
        /// a spatial sense.
        /// </remarks>
        public static bool operator ==(GnssPosition left, GnssPosition right)
        {
            // Calls the static object.Equals. It returns true for two nulls, false when only one
            // side is null, and otherwise defers to the overridden Equals above.
            return Equals(left, right);
        }

        ///<summary>
        /// Inequality operator.
        ///</summary>
        public static bool operator !=(GnssPosition left, GnssPosition right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Computes the average of multiple positions
        /// </summary>
        public static GnssPosition Average(ICollection<GnssPosition> positionsToAverage)
        {
            // A null or empty collection yields null rather than a position, so callers must check
            // the result.
            if (positionsToAverage == null || positionsToAverage.Count == 0) return null;


            // Average position values
            double latitude = 0;
            double longitude = 0;
            double altitude = 0;
            double geoid = 0;
            int satellites = 0;
            // The dilution minimums start at double.MaxValue as a sentinel. A value still at the
            // sentinel after the loop means no position reported that dilution.
            double minPositionalDilution = double.MaxValue;
            double minHorizontalDilution = double.MaxValue;
            double minVerticalDilution = double.MaxValue;
            Speed speed = new Speed();
            int qualityTotal = 0, fixTotal = 0, speedCount = 0, geoidCount = 0;
            // Headings go into AngularMovingAverage instances, each sized to hold one angle per
            // position, instead of being summed like latitude. Positions without a heading
            // contribute nothing.
            AngularMovingAverage trueHeadingAvg = new AngularMovingAverage(positionsToAverage.Count);
            AngularMovingAverage magneticHeadingAvg = new AngularMovingAverage(positionsToAverage.Count);
            List<double> estimatedHorizontalErrors = new List<double>();
            foreach (var p in positionsToAverage)
            {
                latitude += p.Latitude;
                longitude += p.Longitude;
                altitude += p.SeaLevelAltitude;

                if (p.SatellitesInFix > satellites)
                {
                    satellites = p.SatellitesInFix;
                }

                if (p.GeoidalAltitude != null)
                {
                    geoid += p.GeoidalAltitude.Value;
                    geoidCount++;
                }

                if (p.TrueHeading != null)
                    trueHeadingAvg.AddAngle(p.TrueHeading.Value);
                if (p.MagneticHeading != null)
                    magneticHeadingAvg.AddAngle(p.MagneticHeading.Value);

                if (p.Speed != null)
                {
                    speed += p.Speed.Value;
                    speedCount++;
                }

                // Every position counts toward the quality and type totals, including positions
                // with no Accuracy. The divisor below is the full collection count.
                qualityTotal += (int)p.FixQuality;
                fixTotal += (int)p.FixType;
                if (p.Accuracy != null)
                {
                    if (p.Accuracy.HorizontalDilution != null && p.Accuracy.HorizontalDilution < minHorizontalDilution)
                    {
                        minHorizontalDilution = p.Accuracy.HorizontalDilution.Value;
                    }
                    if (p.Accuracy.VerticalDilution != null && p.Accuracy.VerticalDilution < minVerticalDilution)
                    {
                        minVerticalDilution = p.Accuracy.VerticalDilution.Value;
                    }
                    if (p.Accuracy.PositionalDilution != null && p.Accuracy.PositionalDilution < minPositionalDilution)
                    {
                        minPositionalDilution = p.Accuracy.PositionalDilution.Value;
                    }

                    // Only positive estimated errors are collected; zero or negative values are
                    // treated as missing.
                    if (p.Accuracy.EstimatedHorizontalError != null && p.Accuracy.EstimatedHorizontalError.Value > 0)
                    {
                        estimatedHorizontalErrors.Add(p.Accuracy.EstimatedHorizontalError.Value);
                    }
                }

            }

            // Coordinates and altitude are plain arithmetic means over every position; for
            // example, latitudes 10.0 and 10.2 give 10.1.
            double avgLatitude = latitude / positionsToAverage.Count;
            double avgLongitude = longitude / positionsToAverage.Count;
            double avgAltitude = altitude / positionsToAverage.Count;
            // Starts from the last position's quality and type; the try block then replaces them
            // with the rounded-up mean.
            FixQuality avgQuality = positionsToAverage.Last().FixQuality;
            FixType avgFixType = positionsToAverage.Last().FixType;
            try
            {
                // Math.Ceiling rounds the mean upward: qualities 1, 1 and 2 total 4, and 4 / 3 ≈
                // 1.33 becomes 2. The number is cast back to the enum whether or not a member has
                // that value.
                avgQuality = (FixQuality)(int)Math.Ceiling((float)qualityTotal / positionsToAverage.Count);
                avgFixType = (FixType)(int)Math.Ceiling((float)fixTotal / positionsToAverage.Count);
            }
            catch (Exception)
            {
            }
            double? avgGeoid = null;
            // No geoid values, or a NaN geoid total, leaves the averaged geoid altitude null.
            if (geoidCount > 0 && !double.IsNaN(geoid))
            {
                avgGeoid = geoid / geoidCount;
            }

            double? minPd = null;
            double? minHd = null;
            double? minVd = null;
            // A minimum is kept only if some position reported it and it is positive. Otherwise
            // that dilution in the averaged accuracy stays null.
            if (minPositionalDilution > 0 && minPositionalDilution < double.MaxValue)
            {
                minPd = minPositionalDilution;
            }
            if (minHorizontalDilution > 0 && minHorizontalDilution < double.MaxValue)
            {
                minHd = minHorizontalDilution;
            }
            if (minVerticalDilution > 0 && minVerticalDilution < double.MaxValue)
            {
                minVd = minVerticalDilution;
            }
            GnssPositionAccuracy avgPositionAccuracy = new GnssPositionAccuracy(minHd, minVd, minPd);
            // Mean of the positive estimated errors gathered in the loop. When none were gathered,
            // the property keeps whatever the GnssPositionAccuracy constructor gave it.
            if (estimatedHorizontalErrors.Count > 0)
            {
                double avgHError = estimatedHorizontalErrors.Average();
                if (avgHError > 0)
                {
                    avgPositionAccuracy.EstimatedHorizontalError = avgHError;
                }
            }
            Speed? avgSpeed = null;
            // Speed is averaged in meters per second over only the positions that had one: 2 and 4
            // m/s from two of three positions give 3 m/s.
            if (speedCount > 0)
            {
                avgSpeed = new Speed(speed.MetersPerSecond / speedCount);
            }

            // The result takes the last position's TimeStamp and gets no ReceiveTime, so
            // GetElapsedTime on it measures from that timestamp. Which position counts as last
            // depends on the collection's enumeration order.
            GnssPosition avgPosition = new GnssPosition
            {
                Latitude = avgLatitude,
                Longitude = avgLongitude,
                SeaLevelAltitude = avgAltitude,
                GeoidalAltitude = avgGeoid,
                Speed = avgSpeed,
                Accuracy = avgPositionAccuracy,
                TrueHeading = trueHeadingAvg.Average,
                MagneticHeading = magneticHeadingAvg.Average,
                FixType = avgFixType,
                FixQuality = avgQuality,
                SatellitesInFix = satellites,
                TimeStamp = positionsToAverage.Last().TimeStamp
            };



            return avgPosition;
        }

        #region Formatting
        /// <summary>
        /// Returns latitude or longitude as string in one of several formats.
        /// </summary>
        /// <param name="position">latitude or longitude in decimal degrees.</param>
        /// <param name="format">appropriate format string. D (degrees) M (Minutes) or S (Seconds) followed by optional period or decimal point and number of characters to the right of the decimal point</param>
        /// <param name="isLongitude">if true, the string will have an "E" or "W" appended to it, otherwise 'N' or 'S'</param>
        public static string ToString(double position, string format, IFormatProvider formatProvider, bool isLongitude)
        {
            // Uses fixed Latin letters for the indicator, whereas ToStringLatitude and
            // ToStringLongitude take theirs from Resources.
            char pos = isLongitude ? 'E' : 'N';
            char neg = isLongitude ? 'W' : 'S';
            return ToString(format, formatProvider, position, neg, pos);
        }

        public static string ToString(string format, IFormatProvider formatProvider, double decimalDegrees, char negativeIndicator, char positiveIndicator)
        {
            // The original-case pattern is kept because lowercase letters in it select a different
            // numeric format for fractional runs. All validation and run detection use the
            // uppercase copy.
            string formatOriginal = format;

            format = format.ToUpperInvariant();
            if (string.IsNullOrEmpty(format))
            {
                throw new ArgumentException(Resources.GnssPosition_InvalidFormatString, "format");
            }

            // allow only D, M, S, or I, period or decimal, and any number of spaces
            foreach (char chr in format)
            {
                // Whitespace is exempt from this check. Every other character must appear in
                // ValidFormatCharacters or an ArgumentException is thrown.
                if (!char.IsWhiteSpace(chr))
                {
                    if (!ValidFormatCharacters.Contains(chr.ToString()))
                    {
                        throw new ArgumentException(Resources.GnssPosition_InvalidFormatString, "format");
                    }
                }
            }

            if (!format.StartsWith("D") && !format.StartsWith("I"))
            {
                throw new ArgumentException(Resources.GnssPosition_InvalidFormatString, "format");
            }

            // can't use more than one I
            int i = 0;
            foreach (char ch in format)
            {
                if (ch == 'I')
                {
                    i++;
                }
            }

            if (i > 1)
            {
                throw new ArgumentException(Resources.GnssPosition_InvalidFormatString, "format");
            }

            StringBuilder result = new StringBuilder(30);

            // set a default specifier and placeholder specifier
            char specifier = '0';
            char placeholderSpecifier = '0';

            int placeholderCount = 0;

            // Once the pattern has passed these checks, NaN returns null instead of text. The
            // instance overloads then show an empty part for that coordinate.
            if (double.IsNaN(decimalDegrees))
            {
                return null;
            }

            // Avoid overflow errors
            decimal decimalValue;
            try
            {
                // Working in decimal keeps the later arithmetic exact in base ten.
                // Convert.ToDecimal throws OverflowException for infinities and for magnitudes
                // beyond decimal's range, and those also return null.
                decimalValue = Convert.ToDecimal(decimalDegrees);
            }
            catch (OverflowException)
            {
                return null;
            }
            // The first period marks where fractional digits begin; everything before it prints as
            // whole units.
            int decimalPosition = format.IndexOf('.');

            //these are the formatting parameters
            bool hasDecimalPlaces = decimalPosition != -1;

            // period cannot be last character
            if (hasDecimalPlaces && decimalPosition >= format.Length - 1)
            {
                throw new ArgumentException(Resources.GnssPosition_InvalidFormatString, "format");
            }

            int decimalPlaces;
            // Counts the D, M or S letters immediately after the period: DD.DDDD gives 4 and DD
            // MM.MM gives 2. Any other character stops the count.
            for (decimalPlaces = 0; decimalPosition + 1 + decimalPlaces < format.Length && new[] { 'D', 'M', 'S' }.Contains(format[decimalPosition + 1 + decimalPlaces]); decimalPlaces++)
            {
            }

            // decimalMode turns on once the period run has been written; the letter run after it
            // then prints the fraction of its unit. decimalModeSpecifier records which letter that
            // run used.
            bool decimalMode = false;
            char decimalModeSpecifier = '0';

            // A value whose fraction, in the unit that carries the decimal places, rounds up to one
            // is rounded first, so the carry reaches the whole degrees, minutes or seconds: 41.99999
            // with "DD.DDDD" gives 42.0000, not 41.0000.
            if (hasDecimalPlaces && decimalPlaces > 0)
            {
                // The letter after the period picks the unit the fraction belongs to. For DD MM.MM
                // and 10.99999 degrees, units = 659.9994 minutes, which rounds to 660.00. The
                // whole part changes from 659 to 660, so the value becomes exactly 11 degrees.
                char decimalUnit = format[decimalPosition + 1];
                decimal unitsPerDegree = decimalUnit == 'S' ? 3600 : decimalUnit == 'M' ? 60 : 1;
                decimal units = decimalValue * unitsPerDegree;
                decimal rounded = Math.Round(units, decimalPlaces, MidpointRounding.AwayFromZero);
                if (Math.Truncate(rounded) != Math.Truncate(units))
                {
                    decimalValue = rounded / unitsPerDegree;
                }
            }

            // The cast truncates toward zero, so -12.5 gives -12 and -0.5 gives 0. NotDegrees is
            // the unsigned fraction, 0.5 in both cases, and the sign reappears only through the
            // degree text or the indicator.
            int degrees = (int)decimalValue;
            decimal NotDegrees = (Math.Abs(decimalValue) - (decimal)Math.Abs(degrees));
            decimal minutes = NotDegrees * 60;
            //Workaround for decimal type to string and back not being equal.
            int flooredMinutes = (int)minutes;
            // When the raw minutes sit a tiny amount below a whole number, the plain floor is one
            // less than the floor after adding Epsilon. In that case both the floor and minutes
            // are taken from the nudged value.
            int flooredMinutesPlusEpsilon = (int)(minutes + Epsilon);
            if (flooredMinutesPlusEpsilon != flooredMinutes)
            {
                flooredMinutes = flooredMinutesPlusEpsilon;
                minutes = NotDegrees * 60 + Epsilon;
            }

            // Fractional minutes, used for the seconds and for a fractional M run. For 12.51
            // degrees, minutes = 30.6 and flooredMinutes = 30, so this is 0.6 and the seconds come
            // to 36.
            decimal notMinutes = Math.Abs(minutes) - Math.Abs(flooredMinutes);

            decimal seconds = notMinutes * 60;

            // Seconds are rounded to the same number of places as the pattern's fraction, using
            // Math.Round's default round-half-to-even rule for decimal. With no fraction places,
            // this rounds them to whole seconds.
            seconds = Math.Round(seconds, decimalPlaces);

            int flooredSeconds = (int)seconds;

            decimal notSeconds = Math.Abs(seconds) - Math.Abs(flooredSeconds);

            bool containsM = format.Contains("M");
            bool containsS = format.Contains("S");
            bool containsI = format.Contains("I");
            // Seconds without minutes are rejected only here, after the value checks, so a NaN
            // value with such a pattern returns null rather than throwing.
            if (containsS && !containsM)
            {
                throw new ArgumentException(Resources.GnssPosition_InvalidFormatString, "format");
            }



            int formatLength = format.Length;
            int position = 0;
            // Walks the uppercase pattern, grouping runs of the same character. A run is written
            // when a different character arrives or the last character is reached, so each
            // iteration usually emits the run before the current one. placeholderCount is only
            // tested for being non-zero, so DDD and D print whole degrees the same way.
            foreach (char ch in format)
            {
                // Reads the same position from the original-case pattern. When a new run starts,
                // this becomes placeholderSpecifier, which records whether that run was written in
                // lowercase.
                char nextSpecifier = formatOriginal[position];
                position++;
                // Once the fractional run's letter is known, every later character is treated as
                // the end of a run, so each run is closed as soon as the next character arrives.
                bool isLast = position == formatLength || decimalMode && decimalModeSpecifier != '0';
                if (specifier != ch || isLast)
                {
                    // Nothing is emitted while specifier still holds the '0' placeholder, which is
                    // the case for the very first character.
                    if (specifier != '0' && placeholderCount != 0)
                    {
                        if (!char.IsWhiteSpace(ch))
                        {
                            // In decimal mode, the first non-whitespace character that closes a
                            // run must be D, M, S or I, and it becomes decimalModeSpecifier.
                            if (decimalMode && decimalModeSpecifier == '0')
                            {
                                switch (ch)
                                {
                                    case 'D':
                                    case 'M':
                                    case 'S':
                                    case 'I':
                                        decimalModeSpecifier = ch;
                                        break;
                                    default:
                                        throw new ArgumentException(Resources.GnssPosition_InvalidFormatString, "format");
                                }
                            }
                            else if (decimalMode)
                            {
                                if (ch != 'D' || ch != 'M' || ch != 'S' || ch != 'I')
                                {
                                    throw new ArgumentException(Resources.GnssPosition_InvalidFormatString, "format");
                                }
                            }
                        }

                        // A run written in lowercase in the original pattern formats its fraction
                        // with the general G format; an uppercase run uses fixed-point N. So
                        // DD.dddd gives G4 and DD.DDDD gives N4.
                        string roundMode = placeholderSpecifier == char.ToLower(specifier) ? "G" : "N";


                        switch (specifier)
                        {
                            case 'I':
                                // The indicator is chosen from the sign of the decimal value.
                                result.Append(decimalValue < 0 ? negativeIndicator : positiveIndicator);
                                break;
                            case 'D':
                                if (decimalMode)
                                {
                                    SmartAppend(NotDegrees, roundMode, decimalPlaces, result, formatProvider);
                                    result.Append("°");
                                }
                                else
                                {
                                    // Whole degrees are unsigned when the pattern has an I,
                                    // because the indicator carries the sign. Otherwise the
                                    // culture's negative sign is taken from decimalValue rather
                                    // than degrees, so -0.5 prints as -0 instead of 0. A degree
                                    // sign follows only when minutes are printed too.
                                    result.Append(containsI ? Math.Abs(degrees).ToString(formatProvider) : decimalValue < 0 ? NumberFormatInfo.GetInstance(formatProvider).NegativeSign + Math.Abs(degrees).ToString(formatProvider) : degrees.ToString(formatProvider));
                                    if (containsM)
                                    {
                                        result.Append("°");
                                    }
                                }
                                break;
                            case 'M':
                                if (decimalMode)
                                {
                                    SmartAppend(notMinutes, roundMode, decimalPlaces, result, formatProvider);
                                    result.Append("'");
                                }
                                else
                                {
                                    // Whole minutes are printed without padding, so five minutes
                                    // shows as 5, not 05. The minute mark follows only when
                                    // seconds are also in the pattern.
                                    result.Append(flooredMinutes.ToString(formatProvider));
                                    if (containsS)
                                    {
                                        result.Append("'");
                                    }
                                }
                                break;
                            case 'S':
                                if (decimalMode)
                                {
                                    SmartAppend(notSeconds, roundMode, decimalPlaces, result, formatProvider);
                                    result.Append("\"");
                                }
                                else
                                {
                                    // With fraction places, only the whole seconds are printed
                                    // here and the fraction comes from the later run. Without
                                    // them, the seconds were already rounded to an integer above.
                                    if (hasDecimalPlaces)
                                    {
                                        result.Append(flooredSeconds.ToString(formatProvider));
                                    }
                                    else
                                    {
                                        result.Append(Math.Round(seconds).ToString(formatProvider));
                                    }
                                }
                                break;
                            case '.':
                                if (decimalMode)
                                {
                                    throw new ArgumentException(Resources.GnssPosition_InvalidFormatString, "format");
                                }

                                // The separator comes from the supplied provider when it exposes a
                                // NumberFormatInfo; otherwise a period is used.
                                NumberFormatInfo numberFormat = (NumberFormatInfo)formatProvider.GetFormat(typeof(NumberFormatInfo));
                                if (numberFormat != null)
                                {
                                    result.Append(numberFormat.NumberDecimalSeparator);
                                }
                                else
                                {
                                    result.Append('.');
                                }

                                decimalMode = true;

                                // If the period run closed on the final character, that character
                                // is a single trailing letter, as in DD.D. Its fraction is written
                                // here because no later iteration would emit it.
                                if (position == formatLength)
                                {
                                    switch (ch)
                                    {
                                        case 'D':
                                            SmartAppend(NotDegrees, roundMode, decimalPlaces, result, formatProvider);
                                            result.Append("°");
                                            break;
                                        case 'M':
                                            SmartAppend(notMinutes, roundMode, decimalPlaces, result, formatProvider);
                                            result.Append("'");
                                            break;
                                        case 'S':
                                            SmartAppend(notSeconds, roundMode, decimalPlaces, result, formatProvider);
                                            result.Append("\"");
                                            break;
                                    }
                                }
                                break;
                            // Any other run, such as spaces or a degree sign, is written as one
                            // copy of its character regardless of the run's length.
                            default:
                                result.Append(specifier);
                                break;
                        }
                    }
                    placeholderSpecifier = nextSpecifier;
                    specifier = ch;
                    placeholderCount = 1;
                }
                else
                {
                    placeholderCount++;
                }
            }

            if (specifier == 'I')
            {
                result.Append(decimalValue < 0 ? negativeIndicator : positiveIndicator);
            }

            return result.ToString();
        }

        #region Parsing

        private enum ParseState
        {
            Start,
            Degrees,
            Minutes,
            Seconds,
            End
        }

        public static bool TryParse(string stringValue, string format, out double point, CultureInfo cultureInfo)
        {
            // Uppercased with the current culture; the letters present then decide which
            // components the input may contain. Failures below return false with NaN rather than
            // throwing.
            format = format.ToUpper();
            if (string.IsNullOrEmpty(stringValue))
            {
                point = double.NaN;
                return false;
            }

            if (string.IsNullOrEmpty(format))
            {
                point = double.NaN;
                return false;
            }
            // Unlike the formatter, this check does not exempt whitespace: every format character,
            // including whitespace, must appear in ValidFormatCharacters.
            foreach (char chr in format)
            {
                if (!ValidFormatCharacters.Contains(chr.ToString()))
                {
                    point = double.NaN;
                    return false;
                }
            }

            if (!format.StartsWith("D") && !format.StartsWith("I"))
            {
                point = double.NaN;
                return false;
            }

            // can't use more than one I
            int i = 0;
            foreach (char ch in format)
            {
                if (ch == 'I')
                {
                    i++;
                }
            }

            if (i > 1)
            {
                point = double.NaN;
                return false;
            }

            // M & I make sense
            // D & I make sense
            // D & I & M make sense
            bool containsM = format.Contains("M");
            bool containsS = format.Contains("S");
            bool containsI = format.Contains("I");
            if (containsS && !containsM)
            {
                point = double.NaN;
                return false;
            }

            // Digits and separators accumulate as text for each component and are parsed only
            // after the whole input has been scanned.
            string degrees = string.Empty;
            string minutes = string.Empty;

            string seconds = string.Empty;
            char previous = '\0';
            string unknownChars = string.Empty;
            ParseState state = ParseState.Start;
            // A small state machine over the input. Digits append to the current component; the
            // degree sign and the minute and second marks advance the state explicitly, and a
            // single space advances it implicitly. Everything else collects in unknownChars for
            // indicator, sign or separator handling. With pattern DD MM SS, the input 12° 30' 36"
            // yields degrees 12, minutes 30 and seconds 36.
            foreach (char c in stringValue)
            {
                bool updated = false;
                // Digits after the End state are dropped silently. Digits in the minutes or
                // seconds state fail unless the pattern includes that unit.
                if (char.IsDigit(c))
                {
                    switch (state)
                    {
                        case ParseState.End:
                            break;
                        case ParseState.Start:
                            state = ParseState.Degrees;
                            degrees += c;
                            break;
                        case ParseState.Degrees:
                            degrees += c;
                            break;
                        case ParseState.Minutes:
                            if (containsM)
                            {
                                minutes += c;
                            }
                            else
                            {
                                point = double.NaN;
                                return false;
                            }
                            break;
                        case ParseState.Seconds:
                            if (containsS)
                            {
                                seconds += c;
                            }
                            else
                            {
                                point = double.NaN;
                                return false;
                            }
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
                else if (c == '°')
                {
                    // The degree sign is accepted only in the Degrees state and moves parsing to
                    // Minutes.
                    if (state != ParseState.Degrees)
                    {
                        point = double.NaN;
                        return false;
                    }
                    else
                    {
                        state = ParseState.Minutes;
                    }
                }
                else if (c == ' ')
                {
                    // Consecutive spaces collapse into one. The continue skips the update of
                    // previous, which already holds a space.
                    if (previous == ' ')
                    {
                        continue;
                    }

                    switch (state)
                    {
                        case ParseState.End:
                            break;
                        case ParseState.Start:
                            state = ParseState.Degrees;
                            break;
                        case ParseState.Degrees:
                            state = ParseState.Minutes;
                            break;
                        case ParseState.Minutes:
                            // A space right after the degree sign stays in Minutes, because the
                            // sign has already advanced the state. Likewise, a space after the
                            // minute mark stays in Seconds.
                            if (previous != '°')
                            {
                                state = ParseState.Seconds;
                            }
                            break;
                        case ParseState.Seconds:
                            if (previous != '\'')
                            {
                                state = ParseState.End;
                            }
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
                else if (c == '\'')
                {
                    if (state != ParseState.Minutes)
                    {
                        point = double.NaN;
                        return false;
                    }
                    else
                    {
                        state = ParseState.Seconds;
                    }
                }
                else if (c == '"')
                {
                    if (state != ParseState.Seconds)
                    {
                        point = double.NaN;
                        return false;
                    }
                    else
                    {
                        state = ParseState.End;
                    }
                }
                else
                {
                    unknownChars += c;
                    updated = true;
                    if (containsI && ValidDirectionIndicators.Contains(unknownChars))
                    {
                        int? negative = DirectionIndicatorToInt(unknownChars);
                        if (negative != null && (int)negative < 0)
                        {
                            if (string.IsNullOrEmpty(degrees))
                            {
                                degrees += cultureInfo.NumberFormat.NegativeSign;
                            }
                            else
                            {
                                degrees = degrees.Insert(0, cultureInfo.NumberFormat.NegativeSign);
                            }

                        }
                        unknownChars = string.Empty;
                        previous = c;
                        continue;
                    }

                    if (containsI && unknownChars == cultureInfo.NumberFormat.NegativeSign)
                    {
                        point = double.NaN;
                        return false;
                    }

                    switch (state)
                    {
                        case ParseState.End:
                            break;
                        case ParseState.Start:
                        case ParseState.Degrees:
                            {
                                // In the start or degrees state, a negative sign is appended to
                                // the degree text. A decimal separator is appended only when the
                                // pattern has no minutes or seconds, because fractional degrees
                                // cannot be combined with them.
                                if (unknownChars == cultureInfo.NumberFormat.NegativeSign)
                                {
                                    degrees += unknownChars;
                                    unknownChars = string.Empty;
                                }
                                else if (unknownChars == cultureInfo.NumberFormat.NumberDecimalSeparator)
                                {
                                    if (containsS || containsM)
                                    {
                                        point = double.NaN;
                                        return false;
                                    }
                                    degrees += unknownChars;
                                    unknownChars = string.Empty;
                                }
                            }
                            break;
                        case ParseState.Minutes:
                            // Minutes and seconds may carry a fraction through the decimal
                            // separator; any other unknown characters stay pending.
                            if (unknownChars == cultureInfo.NumberFormat.NumberDecimalSeparator)
                            {
                                minutes += unknownChars;
                                unknownChars = string.Empty;
                            }
                            break;
                        case ParseState.Seconds:
                            if (unknownChars == cultureInfo.NumberFormat.NumberDecimalSeparator)
                            {
                                seconds += unknownChars;
                                unknownChars = string.Empty;
                            }
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }

                // When a recognized character follows a pending run of unknown characters, that
                // run must be all whitespace or the parse fails, so stray letters reject the
                // input.
                if (!updated)
                {
                    if (unknownChars != string.Empty && unknownChars.Length > 0)
                    {
                        foreach (char chr in unknownChars)
                        {
                            if (!char.IsWhiteSpace(chr))
                            {
                                point = double.NaN;
                                return false;
                            }
                        }
                    }
                    unknownChars = string.Empty;
                }

                previous = c;
            }
            // Applies the same whitespace-only check to characters still pending when the input
            // ends, such as a trailing unmatched letter.
            if (!string.IsNullOrEmpty(unknownChars))
            {
                foreach (char chr in unknownChars)
                {
                    if (!char.IsWhiteSpace(chr))
                    {
                        point = double.NaN;
                        return false;
                    }
                }
            }
            double degreesValue;
            // Degree text is required, so input without any fails here. NumberStyles.Float and
            // AllowThousands accept a leading sign, an exponent and the culture's group
            // separators.
            if (!double.TryParse(degrees, NumberStyles.Float | NumberStyles.AllowThousands, cultureInfo, out degreesValue))
            {
                point = double.NaN;
                return false;
            }
            int sign = 1;
            // The sign is read from the text as well as the value so that -0 30 gives -0.5. The
            // parsed -0 is not less than zero, but its leading sign is still seen.
            if (degreesValue < 0 || degrees.StartsWith(NumberFormatInfo.GetInstance(cultureInfo).NegativeSign, StringComparison.Ordinal))
            {
                sign = -1;
            }
            // Minutes and seconds are added with the degrees' sign, so -12 30 gives -12 - 0.5 =
            // -12.5. Missing minute or second text adds nothing.
            if (containsM && !string.IsNullOrEmpty(minutes))
            {
                double minutesValue;
                if (!double.TryParse(minutes, NumberStyles.Float | NumberStyles.AllowThousands, cultureInfo, out minutesValue))
                {
                    point = double.NaN;
                    return false;
                }

                if (containsS && !string.IsNullOrEmpty(seconds))
                {
                    double secondsValue;
                    if (!double.TryParse(seconds, NumberStyles.Float | NumberStyles.AllowThousands, cultureInfo, out secondsValue))
                    {
                        point = double.NaN;
                        return false;
                    }
                    // For 12, 30 and 36 this gives 12 + 0.5 + 0.01 = 12.51.
                    point = degreesValue + (minutesValue / 60.0 * sign) + (secondsValue / 60.0 / 60.0 * sign);
                    return true;
                }

                point = degreesValue + (minutesValue / 60.0 * sign);
                return true;
            }

            // A degrees-only pattern, or input with no minute text, returns the parsed degrees
            // unchanged.
            point = degreesValue;
            return true;
        }
        #endregion

        #endregion

        public override string ToString()
        {
            // Both coordinates use StringFormat and the current culture.
            return ToString(StringFormat, StringFormat);
        }

        ///<summary>
        /// Use this method to update the position and avoid event deadlock.
        ///</summary>
        public void InitializeFromGeoPosition(GnssPosition position)
        {
            // Copies member by member through the property setters; the copy constructor relies on
            // this method.
            TimeStamp = position.TimeStamp;
            Latitude = position.Latitude;
            Longitude = position.Longitude;
            SeaLevelAltitude = position.SeaLevelAltitude;
            GeoidalAltitude = position.GeoidalAltitude;
            AgeOfDifferentialCorrection = position.AgeOfDifferentialCorrection;
            DifferentialReferenceStationId = position.DifferentialReferenceStationId;
            Accuracy = position.Accuracy;
            Speed = position.Speed;
            TrueHeading = position.TrueHeading;
            FixQuality = position.FixQuality;
            MagneticHeading = position.MagneticHeading;
            SatellitesInFix = position.SatellitesInFix;
            FixType = position.FixType;
            // Assigning through ReceiveTime restarts this instance's stopwatch and computes a new
            // offset from now. Elapsed time on the copy therefore continues from the source's
            // receive time, not from the source's stopwatch.
            ReceiveTime = position.ReceiveTime;
        }

        public string ToString(string latFormat, string lngFormat)
        {
            // Latitude first, then longitude, joined by a comma and a space. Each can use its own
            // pattern, and both use the current culture.
            return string.Format("{0}, {1}", ToStringLatitude(latFormat, CultureInfo.CurrentCulture), ToStringLongitude(lngFormat, CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// Returns a formatted string representing a GnssPosition
        /// </summary>
        /// <param name="format">The format of the lat and lng (with some added characters to support North
        /// South, East West</param>
        public string ToString(string format)
        {
            return string.Format("{0}, {1}", ToStringLatitude(format, CultureInfo.CurrentCulture), ToStringLongitude(format, CultureInfo.CurrentCulture));
        }
        /// <summary>
        /// Returns a formatted string representing a GnssPosition
        /// </summary>
        /// <param name="format">The format of the lat and lng (with some added characters to support North
        /// South, East West</param>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            return string.Format("{0}, {1}", ToStringLatitude(format, formatProvider), ToStringLongitude(format, formatProvider));
        }

        /// <summary>
        /// Returns latitude as string in one of several formats.
        /// </summary>
        /// <param name="format">appropriate format string. D (degrees) M (Minutes) or S (Seconds) followed by optional period or decimal point and number of characters to the right of the decimal point</param>
        public string ToStringLatitude(string format, IFormatProvider formatProvider)
        {
            // Only the first character of each localized abbreviation is used as the indicator.
            return ToString(format, formatProvider, Latitude, Resources.Abr_S.ToCharArray()[0], Resources.Abr_N.ToCharArray()[0]);
        }

        /// <summary>
        /// Returns longitude as string in one of several formats.
        /// </summary>
        /// <param name="format">appropriate format string. D (degrees) M (Minutes) or S (Seconds) followed by optional period or decimal point and number of characters to the right of the decimal point</param>
        public string ToStringLongitude(string format, IFormatProvider formatProvider)
        {
            return ToString(format, formatProvider, Longitude, Resources.Abr_W.ToCharArray()[0], Resources.Abr_E.ToCharArray()[0]);
        }

        #region Private methods
        static double DegreesMinutesToDecimal(int degrees, double minutes)
        {
            // Example: 48 degrees and 7.038 minutes give 48 + 0.1173 = 48.1173.
            return degrees + (minutes / 60);
        }

        private static int? DirectionIndicatorToInt(string unknownChars)
        {
            // Uppercases with the current culture, then compares against the Resources
            // abbreviations. North and east give 1, south and west give -1, and anything else
            // gives null.
            unknownChars = unknownChars.ToUpper();
            if (unknownChars.Equals(Resources.Abr_N) || unknownChars.Equals(Resources.Abr_E))
            {
                return 1;
            }
            if (unknownChars.Equals(Resources.Abr_W) || unknownChars.Equals(Resources.Abr_S))
            {
                return -1;
            }
            return null;
        }

        private static void SmartAppend(decimal decimalValue, string formatType, int decimalPlaces, StringBuilder stringBuilder, IFormatProvider formatProvider)
        {
            // Builds a format such as N4 or G4 from the letter and the place count, then formats
            // the fraction with the current culture. formatProvider only affects how the format
            // string itself is built.
            string returnString = decimalValue.ToString(string.Format(formatProvider, "{1}{0}", decimalPlaces, formatType));

            // For an ordinary result, the value is below one, so the text starts with a zero and a
            // separator; these two characters are dropped. For example, 0.1173 with N4 gives
            // 0.1173, and 1173 is appended.
            if (returnString.Length > 2)
            {
                // G formatting can switch to exponent notation for very small fractions; for
                // example, 0.00001 with G2 gives 1E-05. That case is handled separately here.
                if (returnString.Contains("E-"))
                {
                    int index = returnString.IndexOf("E-", StringComparison.Ordinal);

                    try
                    {
                        // The digits after E- give the exponent. If it exceeds the place count,
                        // the fraction would print only as zeros, so the last character in the
                        // builder is removed instead; in every call above, that character is the
                        // decimal separator.
                        int trailingZeroes = Convert.ToInt32(returnString.Substring((index + 2)));
                        if (trailingZeroes > decimalPlaces)
                        {
                            stringBuilder.Remove(stringBuilder.Length - 1, 1);
                        }
                        else
                        {
                            // Otherwise the value is reformatted with a pattern of a hash, a
                            // period and decimalPlaces optional digits, and the period is removed.
                            // Parse, range or overflow failures in this block are caught and
                            // append nothing.
                            string format = "#.";
                            for (int i = 0; i < decimalPlaces; i++)
                            {
                                format += "#";
                            }
                            returnString = decimalValue.ToString(format, formatProvider).Replace(".", string.Empty);
                            stringBuilder.Append(returnString);
                        }
                    }
                    catch (FormatException)
                    {
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                    }
                    catch (OverflowException)
                    {
                    }
                }
                else
                {
                    returnString = returnString.Substring(2);
                    stringBuilder.Append(returnString);
                    return;
                }
            }
            else
            {
                // A result of two characters or fewer, such as a lone 0, has no fractional digits.
                // The separator before it is removed so the number ends with its whole part.
                stringBuilder.Remove(stringBuilder.Length - 1, 1);
            }
        }

        #endregion

        #region Equality Extensions

        public static bool AreEquivalent(GnssPosition position, GnssPosition other)
        {
            // Null-safe, stricter comparison. Two nulls are equivalent and a single null is not;
            // otherwise Equals must hold, and receive time, fix type, fix quality, satellite
            // count, accuracy and both headings must also match.
            if (position == null && other == null) return true;
            if (position != null && other == null) return false;
            if (position == null) return false;
            if (!position.Equals(other)) return false;
            if (!Equals(position.ReceiveTime, other.ReceiveTime)) return false;
            if (position.FixType != other.FixType) return false;
            if (position.FixQuality != other.FixQuality) return false;
            if (position.SatellitesInFix != other.SatellitesInFix) return false;
            // Accuracy is compared through object.Equals, so the result depends on how
            // GnssPositionAccuracy defines equality.
            if (!Equals(position.Accuracy, other.Accuracy)) return false;
            if (position.TrueHeading != other.TrueHeading) return false;
            if (position.MagneticHeading != other.MagneticHeading) return false;
            return true;
        }

        #endregion

        public static string GetGnssQualityColor(GnssPosition position)
        {
            // Returns a hex color string; a null position gets a fixed color.
            if (position == null) return "#FFFFFF";

            // An estimated horizontal error takes priority over fix quality. Values below 1, below
            // 3, below 4 and below 10 each get their own color, and anything else gets the last
            // one; for example, 3.0 falls in the below-4 band.
            if (position.Accuracy?.EstimatedHorizontalError != null)
            {
                double epe = position.Accuracy.EstimatedHorizontalError.Value;
                if (epe < 1) return "#03A9F4";
                if (epe < 3) return "#2ECC71";
                if (epe < 4) return "#CDDC39";
                if (epe < 10) return "#FF9800";
                return "#f44336";
            }

            // Without an error estimate, the color follows fix quality. Several qualities share a
            // color, and any value not listed gets the default.
            switch (position.FixQuality)
            {
                case FixQuality.Invalid: return "#f44336";
                case FixQuality.GPS: return "#FFC107";
                case FixQuality.DGPS: return "#8BC34A";
                case FixQuality.PPS: return "#8BC34A";
                case FixQuality.RTK: return "#03A9F4";
                case FixQuality.RTKFloat: return "#03A9F4";
                case FixQuality.DeadReckoning: return "#009688";
                case FixQuality.Manual: return "#009688";
                case FixQuality.Simulation: return "#009688";
                case FixQuality.WAAS: return "#2196F3";
                default: return "#000000";
            }
        }
    }
}
