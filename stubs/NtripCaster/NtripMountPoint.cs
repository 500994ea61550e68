// Part of the replacement NTRIP caster for tests and local runs, standing in for a real caster (a
// server that can't be had here).
using System.Globalization;

namespace Stubs.Ntrip
{
    /// <summary>
    /// A mount point the caster serves, with the fields it lists in its sourcetable STR line.
    /// </summary>
    public class NtripMountPoint
    {
        /// <summary>
        /// Creates a mount point.
        /// </summary>
        /// <param name="name">The mount point name, requested as "GET /name".</param>
        /// <param name="format">The data format, e.g. "RTCM 3.2".</param>
        /// <param name="authentication">"N" for none or "B" for Basic.</param>
        /// <param name="nmeaRequired">Whether the client has to send its position (GGA).</param>
        /// <param name="latitude">Latitude of the base, in degrees.</param>
        /// <param name="longitude">Longitude of the base, in degrees.</param>
        public NtripMountPoint(string name, string format, string authentication = "B", bool nmeaRequired = false,
                               double latitude = 0, double longitude = 0)
        {
            Name = name;
            Format = format;
            Authentication = authentication;
            NmeaRequired = nmeaRequired;
            Latitude = latitude;
            Longitude = longitude;
        }

        public string Name { get; }

        public string Format { get; }

        /// <summary>
        /// "N" (open) or "B" (Basic: the caster's credentials are required).
        /// </summary>
        public string Authentication { get; }

        public bool NmeaRequired { get; }

        public double Latitude { get; }

        public double Longitude { get; }

        /// <summary>
        /// The sourcetable line: STR;mountpoint;identifier;format;format-details;carrier;nav-system;
        /// network;country;latitude;longitude;nmea;solution;generator;compr-encryp;authentication;
        /// fee;bitrate. Fields the caster is not given stay empty.
        /// </summary>
        public string ToSourceTableLine()
        {
            return string.Join(";", "STR", Name, Name, Format, string.Empty, string.Empty, string.Empty, string.Empty,
                string.Empty, Latitude.ToString("0.00", CultureInfo.InvariantCulture),
                Longitude.ToString("0.00", CultureInfo.InvariantCulture), NmeaRequired ? "1" : "0", string.Empty,
                string.Empty, string.Empty, Authentication, string.Empty, string.Empty);
        }
    }
}
