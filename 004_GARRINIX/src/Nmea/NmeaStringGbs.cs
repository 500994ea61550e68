/*
 * Turns the comma-split data fields of a GBS sentence into nullable time, error-estimate and
 * failed-satellite properties. NmeaString.TryParseString creates the object and then calls
 * ParseData with the data text split on commas.
 */
using System;

namespace GARRINIX.Nmea
{
	/// <summary>
	/// Represents a GBS (Satellite Failure Detection) NMEA sentence.
	/// </summary>
	public class NmeaStringGbs : NmeaString
	{
		public NmeaStringGbs(string talker, string message, string data, int checksum)
			: base(talker, message, data, checksum)
		{
		}

		protected override void ParseData(string[] data)
		{
            UtcTime = this.GetFieldValue(data, 0, GetUtcTime);
            // GetFieldValue returns null when the index is past the end of the array, so a short
            // sentence leaves the later properties null instead of throwing. For example, four
            // data fields leave indices 4 to 6 null.
            LatitudeErrorEstimation = this.GetFieldValue(data, 1, GetDouble);
            LongitudeErrorEstimation = this.GetFieldValue(data, 2, GetDouble);
            AltitudeErrorEstimation = this.GetFieldValue(data, 3, GetDouble);
            PrnOfFailedSatellite = this.GetFieldValue(data, 4, GetInt);
            MeasurementErrorEstimate = this.GetFieldValue(data, 5, GetDouble);
            StandardDeviationOfPosition = this.GetFieldValue(data, 6, GetDouble);
		}

		public DateTime? UtcTime { get; private set; }

		public double? LatitudeErrorEstimation { get; private set; }

		public double? LongitudeErrorEstimation { get; private set; }

		public double? AltitudeErrorEstimation { get; private set; }

		public int? PrnOfFailedSatellite { get; private set; }

		public double? MeasurementErrorEstimate { get; private set; }

		public double? StandardDeviationOfPosition { get; private set; }
	}
}
