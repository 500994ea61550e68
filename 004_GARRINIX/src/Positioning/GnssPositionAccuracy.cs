using GARRINIX.Nmea;
using System;

namespace GARRINIX.Positioning
{
    /// <summary>
    /// Represents information about the accuracy of a GNSS position fix.
    /// </summary>
    public class GnssPositionAccuracy
    {
        /// <summary>
        /// Gets a <see cref="GnssPositionAccuracy"/> instance that is empty.
        /// </summary>
        /// <value>
        /// A <see cref="GnssPositionAccuracy"/> instance that is empty.
        /// </value>
        public static GnssPositionAccuracy Empty
        {
            // Each read builds a new instance with every value null, so changes made to one Empty
            // result never reach another.
            get
            {
                return new GnssPositionAccuracy();
            }
        }

        /// <summary>
        /// Gets the altitude error estimation.
        /// </summary>
        /// <value>
        /// The altitude error estimation.
        /// </value>
        public double? AltitudeErrorEstimation { get; internal set; }

        /// <summary>
        /// Gets the estimated horizontal error in meters.
        /// </summary>
        /// <value>
        /// The estimated horizontal error in meters.
        /// </value>
        public double? EstimatedHorizontalError
        {
            // Sources are tried in order: the receiver's own horizontal position error, then the
            // combined latitude and longitude errors, then the stored fallback.
            get
            {
                if (EstimatedHorizontalPositionError.HasValue)
                {
                    return EstimatedHorizontalPositionError;
                }

                // Both components must be present; with only one of them set, the stored fallback
                // is returned instead.
                if (LatitudeErrorEstimation.HasValue && LongitudeErrorEstimation.HasValue)
                {
                    // Combines the two components as a right-angle sum, e.g. latitude error 3 m
                    // and longitude error 4 m give 5 m.
                    return
                        Math.Sqrt(
                            Math.Pow(LongitudeErrorEstimation.Value, 2) +
                            Math.Pow(LatitudeErrorEstimation.Value, 2));
                }

                return _estimatedHorizontalError;
            }

            // Writes only the fallback, so a read after setting can still return a different value
            // if a higher-priority source is set.
            set
            {
                _estimatedHorizontalError = value;
            }
        }

        /// <summary>
        /// Gets the estimated vertical error in meters.
        /// </summary>
        /// <value>
        /// The estimated vertical error in meters.
        /// </value>
        public double? EstimatedVerticalError
        {
            // Sources are tried in order: the receiver's vertical position error, then the
            // altitude error estimate, then the computed fallback.
            get
            {
                var vertical = EstimatedVerticalPositionError;
                if (vertical.HasValue)
                {
                    return EstimatedVerticalPositionError;
                }

                vertical = AltitudeErrorEstimation;
                if (!vertical.HasValue)
                {
                    return _estimatedVerticalError;
                }

                return vertical;
            }
        }

        /// <summary>
        /// Gets the horizontal dilution of precision value reported by the receiver.
        /// </summary>
        /// <value>
        /// The horizontal dilution of precision value reported by the receiver.
        /// </value>
        public double? HorizontalDilution { get; set; }

        /// <summary>
        /// Gets a measure of the receiver's estimate of horizontal error, in meters.
        /// </summary>
        /// <value>
        /// The estimated horizontal position error (EPE).
        /// </value>
        public double? EstimatedHorizontalPositionError { get; set; }

        /// <summary>
        /// Gets the estimated vertical position error.
        /// </summary>
        /// <value>
        /// The estimated vertical position error.
        /// </value>
        public double? EstimatedVerticalPositionError { get; set; }

        /// <summary>
        /// Gets the latitude error estimation.
        /// </summary>
        /// <value>
        /// The latitude error estimation.
        /// </value>
        public double? LatitudeErrorEstimation { get; set; }

        /// <summary>
        /// Gets the longitude error estimation.
        /// </summary>
        /// <value>
        /// The longitude error estimation.
        /// </value>
        public double? LongitudeErrorEstimation { get; set; }


        /// <summary>
        /// Gets the excluded measurement error estimate.
        /// </summary>
        /// <value>
        /// The excluded measurement error estimate.
        /// </value>
        public double? ExcludedMeasurementErrorEstimate { get; set; }

        /// <summary>
        /// Gets the positional dilution of position value reported by the receiver.
        /// </summary>
        /// <value>
        /// The positional dilution of position value reported by the receiver.
        /// </value>
        public double? PositionalDilution { get; set; }

        /// <summary>
        /// Gets the standard deviation of the receiver's position accuracy, in meters.
        /// </summary>
        /// <value>
        /// The standard deviation of the receiver's position accuracy, in meters.
        /// </value>
        public double? StandardDeviationOfPosition { get; set; }

        /// <summary>
        /// Gets the PRN of the satellite, if any, that was excluded from positioning.
        /// </summary>
        /// <value>
        /// The PRN of the satellite, if any, that was excluded from positioning.
        /// </value>
        public int? PrnOfFailedSatellite { get; set; }

        /// <summary>
        /// Gets the vertical dilution of precision value reported by the receiver.
        /// </summary>
        /// <value>
        /// The vertical dilution of precision value reported by the receiver.
        /// </value>
        public double? VerticalDilution { get; set; }

        /// <summary>
        /// Leaves every value null; used by Empty.
        /// </summary>
        internal GnssPositionAccuracy()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GnssPositionAccuracy" /> class.
        /// </summary>
        /// <param name="hDop">The H dop.</param>
        /// <param name="vDop">The V dop.</param>
        /// <param name="pDop">The P dop.</param>
        public GnssPositionAccuracy(double? hDop, double? vDop, double? pDop)
        {
            HorizontalDilution = hDop;
            VerticalDilution = vDop;
            PositionalDilution = pDop;
        }

        /// <summary>
        /// Only the three dilution values take part, so instances that differ only in error
        /// estimates compare equal. GetHashCode hashes the same three values to stay consistent.
        /// </summary>
        protected bool Equals(GnssPositionAccuracy other)
        {
            return
                HorizontalDilution.Equals(other.HorizontalDilution) &&
                PositionalDilution.Equals(other.PositionalDilution) &&
                VerticalDilution.Equals(other.VerticalDilution);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // An exact type match is required, so a derived instance never equals a base instance.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((GnssPositionAccuracy)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = HorizontalDilution.GetHashCode();
                hashCode = (hashCode * 397) ^ PositionalDilution.GetHashCode();
                hashCode = (hashCode * 397) ^ VerticalDilution.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// The static object.Equals gives true for two nulls and false for one null before calling
        /// the virtual Equals.
        /// </summary>
        public static bool operator ==(GnssPositionAccuracy left, GnssPositionAccuracy right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(GnssPositionAccuracy left, GnssPositionAccuracy right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Calculates the estimated errors, based off the supplied sigma and horizontal/vertical dilution of precision.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="sigma">The sigma.</param>
        public void CalculateEstimatedErrors(GnssErrorSourceSettings settings, double sigma)
        {
            // If either dilution is missing, both computed values are cleared so that a stale
            // estimate from an earlier fix does not linger.
            if ((HorizontalDilution == null) || (VerticalDilution == null))
            {
                _estimatedHorizontalError = null;
                _estimatedVerticalError = null;
                return;
            }

            // The estimate is UERE times sigma times dilution, e.g. UERE 5, sigma 2 and HDOP 1.5
            // give 15 m. It is read only when the receiver-supplied estimates are absent.
            _estimatedHorizontalError = settings.UERE*sigma*HorizontalDilution.Value;
            _estimatedVerticalError = settings.UERE*sigma*VerticalDilution.Value;
        }

        /// <summary>
        /// Updates the report values from GSA.
        /// </summary>
        /// <param name="gsa">The gsa.</param>
        public void UpdateFromGsa(NmeaStringGsa gsa)
        {
            // Overwrites all three dilutions, including with null when the sentence lacks them.
            PositionalDilution = gsa.Pdop;
            HorizontalDilution = gsa.Hdop;
            VerticalDilution = gsa.Vdop;
        }

        /// <summary>
        /// Updates the report values from GBS.
        /// </summary>
        public void UpdateFromGbs(NmeaStringGbs gbs)
        {
            // GBS values always overwrite the latitude and longitude errors, unlike GST.
            LatitudeErrorEstimation = gbs.LatitudeErrorEstimation;
            LongitudeErrorEstimation = gbs.LongitudeErrorEstimation;
            AltitudeErrorEstimation = gbs.AltitudeErrorEstimation;
            PrnOfFailedSatellite = gbs.PrnOfFailedSatellite;
            ExcludedMeasurementErrorEstimate = gbs.MeasurementErrorEstimate;
            StandardDeviationOfPosition = gbs.StandardDeviationOfPosition;
        }

        /// <summary>
        /// Updates the report values from RRE.
        /// </summary>
        public void UpdateFromRre(NmeaStringRre rre)
        {
            // These values take priority over every other source in the EstimatedHorizontalError
            // and EstimatedVerticalError getters.
            EstimatedHorizontalPositionError = rre.HorizontalErrorEstimate;
            EstimatedVerticalPositionError = rre.VerticalErrorEstimate;
        }

        /// <summary>
        /// Updates the report values from GST.
        /// </summary>
        public void UpdateFromGst(NmeaStringGst gst)
        {
            // GST fills the errors only when both are empty. Once either one is set, by GBS or an
            // earlier GST, later GST sentences leave both unchanged.
            if (!LatitudeErrorEstimation.HasValue &&
                !LongitudeErrorEstimation.HasValue)
            {
                LatitudeErrorEstimation = gst.LatitudeErrorStandardDeviation;
                LongitudeErrorEstimation = gst.LongitudeErrorStandardDeviation;
            }
        }

        private double? _estimatedHorizontalError;
        private double? _estimatedVerticalError;
    }
}
