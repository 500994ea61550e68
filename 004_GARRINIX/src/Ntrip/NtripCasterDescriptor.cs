/*
 * Parses one semicolon-separated NTRIP caster table line that starts with CAS into a descriptor,
 * taking its fields in order: host, port, identifier, operator, NMEA flag, country, latitude,
 * longitude, then optional fallback host, fallback port and misc text.
 */
using System;
using System.Globalization;

namespace GARRINIX.Ntrip
{
    public class NtripCasterDescriptor
    {
        public string Host { get; set; }

        public int Port { get; set; }

        public string Identifier { get; set; }

        public string Operator { get; set; }

        public bool NmeaSupport { get; set; }

        public string Country { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string FallbackHost { get; set; }

        public int FallbackPort { get; set; }

        public string Misc { get; set; }

        public static NtripCasterDescriptor FromString(string descriptor)
        {
            var parts = descriptor.Split(';');

            // The tag check ignores case, so "cas" passes; a line with fewer than nine fields
            // makes the indexing below throw before any object is built.
            if (parts[0].ToUpper() != "CAS")
            {
                throw new ArgumentException("Input string is not a valid NTRIP caster descriptor.");
            }

            // Fields from index 9 on may be absent or blank, giving null, or 0 for the fallback
            // port; Misc reads the last field, so a thirteen-field line gives it index 12.
            return new NtripCasterDescriptor
            {
                Host = parts[1],
                Port = int.Parse(parts[2]),
                Identifier = parts[3],
                Operator = parts[4],
                NmeaSupport = NtripUtil.GetNmeaSupportFromString(parts[5]),
                Country = parts[6],
                Latitude = double.Parse(parts[7], CultureInfo.InvariantCulture),
                Longitude = double.Parse(parts[8], CultureInfo.InvariantCulture),
                FallbackHost = HasStringContent(parts, 9) ? parts[9] : null,
                FallbackPort = HasStringContent(parts, 10) ? int.Parse(parts[10]) : 0,
                Misc = HasStringContent(parts, 11) ? parts[parts.Length - 1] : null
            };
        }

        private static bool HasStringContent(string[] parts, int location)
        {
            return parts.Length > location && !string.IsNullOrWhiteSpace(parts[location]);
        }
    }
}
