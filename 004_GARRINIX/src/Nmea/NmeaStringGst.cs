using System;

namespace GARRINIX.Nmea
{
	/// <summary>
	/// Global Positioning System Pseudorange Noise Statistics (PSNS)
	///
	///$--GST,hhmmss.ss,x.x,x.x,x.x,x.x,x.x,x.x,x.x*hh<CR><LF>
	///
	//hhmmss.ss = UTC time of the GGA or GNS fix associated with this sentence
	//x.x = RMS value of the standard deviation of the range inputs to the navigation process.
	//      Range inputs include pseudoranges and DGPS corrections
	//x.x = Standard deviation of semi-major axis of error ellipse (meters)
	//x.x = Standard deviation of semi-minor axis of error ellipse (meters)
	//x.x = Orientation of semi-major axis of error ellipse (degrees from true North)
	//x.x = Standard deviation of latitude error (meters)
	//x.x = Standard deviation of longitude error (meters)
	//x.x = Standard deviation of altitude error (meters)
	//--* = Checksum.  cf. ANNEX D - CKSUM, CHARCK, BINCONV Subroutines
	/// </summary>
	public class NmeaStringGst : NmeaString
	{
        public DateTime? UtcTime { get; private set; }
        public double? TotalRmsStandardDeviation { get; private set; }
        /// <summary>
        /// The standard deviations here and below are in meters; the orientation is in degrees from
        /// true North.
        /// </summary>
        public double? SemiMajorAxisOfErrorEllipseStandardDeviation { get; private set; }
        public double? SemiMinorAxisOfErrorEllipseStandardDeviation { get; private set; }
        public double? SemiMajorAxisErrorOrientation { get; private set; }
        public double? LatitudeErrorStandardDeviation { get; private set; }
        public double? LongitudeErrorStandardDeviation { get; private set; }
        public double? AltitudeErrorStandardDeviation { get; private set; }

        public NmeaStringGst(string talker, string message, string data, int checksum)
            : base(talker, message, data, checksum)
        {
        }

        /// <summary>
        /// Fields are read by position in the order of the layout above. Index 0 is the fix time
        /// and 1 the range RMS. Indexes 2 and 3 are the semi-major and semi-minor deviations, and 4
        /// is the semi-major orientation. Indexes 5 to 7 are the latitude, longitude and altitude
        /// deviations.
        /// </summary>
        protected override void ParseData(string[] data)
        {
            UtcTime = this.GetFieldValue(data, 0, GetUtcTime);
            TotalRmsStandardDeviation = this.GetFieldValue(data, 1, GetDouble);
            SemiMajorAxisOfErrorEllipseStandardDeviation = this.GetFieldValue(data, 2, GetDouble);
            SemiMinorAxisOfErrorEllipseStandardDeviation = this.GetFieldValue(data, 3, GetDouble);
            SemiMajorAxisErrorOrientation = this.GetFieldValue(data, 4, GetDouble);
            LatitudeErrorStandardDeviation = this.GetFieldValue(data, 5, GetDouble);
            LongitudeErrorStandardDeviation = this.GetFieldValue(data, 6, GetDouble);
            AltitudeErrorStandardDeviation = this.GetFieldValue(data, 7, GetDouble);
        }
    }
}
