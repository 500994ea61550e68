/*
 * Parses one "STR" line of an NTRIP source table into a stream descriptor. Missing trailing fields
 * become null instead of causing an error, and a non-numeric field before the latitude shifts
 * every later field by one position.
 */
using System;
using System.Globalization;

namespace GARRINIX.Ntrip
{
    public class NtripStreamDescriptor
    {
        public string MountPoint { get; set; }
        public string Identifier { get; set; }
        public string Format { get; set; }
        public string FormatDetails { get; set; }
        public string Carrier { get; set; }

        public string NavSystem { get; set; }
        public string Network { get; set; }
        public string Country { get; set; }

        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public bool NmeaRequired { get; set; }

        public string Solution { get; set; }
        public string Generator { get; set; }
        public string CompressionAlgorithm { get; set; }
        public string Authentication { get; set; }
        public string Fee { get; set; }
        public string Bitrate { get; set; }
        public string Misc { get; set; }
        public static NtripStreamDescriptor FromString(string descriptor)
        {
            string[] parts = descriptor.Split(';');
            // The comparison ignores case, and this check runs before the try, so its
            // ArgumentException is not wrapped.
            if (parts[0].ToUpper() != "STR")
                throw new ArgumentException("Input string is not a valid NTRIP stream descriptor.");
            try
            {
                NtripStreamDescriptor desc = new NtripStreamDescriptor()
                {
                    MountPoint = TryGetPart(parts, 1),
                    Identifier = TryGetPart(parts, 2),
                    Format = TryGetPart(parts, 3),
                    FormatDetails = TryGetPart(parts, 4),
                    Carrier = TryGetPart(parts, 5),
                    NavSystem = TryGetPart(parts, 6),
                    Network = TryGetPart(parts, 7),
                    Country = TryGetPart(parts, 8),
                };

                int delta;
                decimal dummy;
                // Field 9 is normally the latitude. If it parses as an invariant-culture decimal,
                // such as "50.12", delta is 0. Otherwise, including when the field is missing,
                // delta is 1 and latitude is read from part 10 onward. For example, "XYZ" at part
                // 9 moves latitude to parts[10] and longitude to parts[11].
                delta = decimal.TryParse(TryGetPart(parts, 9), NumberStyles.Number, CultureInfo.InvariantCulture, out dummy) ? 0 : 1;

                desc.Latitude = TryGetPart(parts, 9 + delta);
                desc.Longitude = TryGetPart(parts, 10 + delta);
                // A missing NMEA field is read as "0".
                desc.NmeaRequired = NtripUtil.GetNmeaRequiredFromString(TryGetPart(parts, 11 + delta) ?? "0");
                desc.Solution = TryGetPart(parts, 12 + delta);
                desc.Generator = TryGetPart(parts, 13 + delta);
                desc.CompressionAlgorithm = TryGetPart(parts, 14 + delta);
                desc.Authentication = TryGetPart(parts, 15 + delta);
                desc.Fee = TryGetPart(parts, 16 + delta);
                desc.Bitrate = TryGetPart(parts, 17 + delta);
                // Misc takes the last part only when there are more parts than the fixed layout.
                // With delta 0 and 20 parts, Misc is parts[19].
                desc.Misc = parts.Length > 18 + delta ? TryGetPart(parts, parts.Length - 1) : null;

                return desc;
            }catch(Exception e)
            {
                // Any failure inside the try, including from GetNmeaRequiredFromString, is
                // rethrown as an ArgumentException, which NtripSourceTable.FromString catches and
                // logs.
                throw new ArgumentException("Input string is not a valid NTRIP stream descriptor.", e);
            }
            
        }

        private static string TryGetPart(string[] parts, int index)
        {
            // Returns null for an index past the end, so short lines leave the trailing properties
            // null instead of throwing.
            if (index >= parts.Length) return null;
            return parts[index];
        }
    }
}
