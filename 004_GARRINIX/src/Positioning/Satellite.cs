using System;
using System.Text;

namespace GARRINIX.Positioning
{
    /// <summary>
    /// A satellite in view. Equality uses the Id, and the talker is also compared unless either
    /// talker is missing or "GN".
    /// </summary>
    public sealed class Satellite
    {
        /// <summary>
        /// Constructs a new satellite instance.
        /// </summary>
        /// <param name="id">The satellite ID number.</param>
        /// <param name="elevation">Elevation, in degrees. 90 maximum.</param>
        /// <param name="azimuth">Azimuth, in degrees. From 000-359.</param>
        /// <param name="snr">Signal to noise ratio (SNR), in dB. 0-99dB.</param>
        /// <param name="talker">The GNSS system ID string.</param>
        public Satellite(int id, int elevation, int azimuth, int snr, string talker)
        {
            Id = id;
            Elevation = elevation;
            Azimuth = azimuth;
            SignalToNoiseRatio = snr;
            Talker = talker;
        }

        /// <summary>
        /// Satellite azimuth (in degrees relative to true north)
        /// </summary>
        /// <value>The azimuth.</value>
        public int Azimuth { get; private set; }

        /// <summary>
        /// Satellite elevation (in degrees)
        /// </summary>
        /// <value>The elevation.</value>
        public int Elevation { get; private set; }

        /// <summary>
        /// Gets the ID.
        /// </summary>
        /// <value>The ID.</value>
        public int Id { get; private set; }

        /// <summary>
        /// Gets the signal to noise ratio.
        /// </summary>
        /// <value>The snr.</value>
        public int SignalToNoiseRatio { get; private set; }
        /// <summary>
        /// Null means no GSA sentence was seen; GnssSatelliteInfo sets false once any GSA arrives.
        /// </summary>
        public bool? UsedInFix { get; set; }

        /// <summary>
        /// Gets the GNSS system ID string.
        /// </summary>
        public string Talker { get; }

        /// <summary>
        /// Gets the NMEA GNSS system ID of the satellite's constellation (1 GPS, 2 GLONASS, 3 Galileo,
        /// 4 BeiDou, 5 QZSS), from its talker; null where the talker names none (GN).
        /// </summary>
        public int? Gsid => Talker switch
        {
            "GP" => 1,
            "GL" => 2,
            "GA" => 3,
            "GB" or "BD" => 4,
            "GQ" => 5,
            _ => null
        };

        private bool Equals(Satellite other)
        {
            // Different talkers mean different satellites unless either talker is null or "GN".
            // This is not transitive: GP 5 equals GN 5 and GN 5 equals GL 5, but GP 5 does not
            // equal GL 5.
            if (this.Talker != null && other.Talker != null && this.Talker != other.Talker && this.Talker != "GN" && other.Talker != "GN")
                return false;

            return this.Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj is Satellite && Equals((Satellite) obj);
        }

        public override int GetHashCode()
        {
            // Hashing on Id alone keeps satellites that compare equal across talkers in the same
            // bucket.
            return Id;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("ID: " + Id).Append(Environment.NewLine);
            sb.Append("Talker: " + Talker).Append(Environment.NewLine);
            sb.Append(" Elevation: " + Elevation).Append(Environment.NewLine);
            sb.Append(" Azimuth: " + Azimuth).Append(Environment.NewLine);
            sb.Append(" SNR: " + SignalToNoiseRatio).Append(Environment.NewLine);
            sb.Append(" Is In Use: " + UsedInFix).Append(Environment.NewLine);
            return sb.ToString();
        }

        /// <summary>
        /// Gets the plot x offset.
        /// </summary>
        /// <param name="radiusMultiplier">The radius multiplier.</param>
        /// <returns>System.Int32.</returns>
        public int GetPlotXOffset(double radiusMultiplier)
        {
            // The radius is 90 minus elevation, so the zenith plots at the centre and the horizon
            // at 90 times the multiplier. For example, elevation 30 with multiplier 2 gives radius
            // 120. The cast truncates toward zero.
            return (int) ((90 - Elevation)*radiusMultiplier*Math.Sin(Azimuth*0.017453292519943295769236907684886));
        }

        /// <summary>
        /// Gets the plot y offset.
        /// </summary>
        /// <param name="radiusMultiplier">The radius multiplier.</param>
        /// <returns>System.Int32.</returns>
        public int GetPlotYOffset(double radiusMultiplier)
        {
            // Negated, so azimuth 0 gives a negative Y offset and azimuth 90 gives zero.
            return -(int) ((90 - Elevation)*radiusMultiplier*Math.Cos(Azimuth*0.017453292519943295769236907684886));
        }
    }
}
