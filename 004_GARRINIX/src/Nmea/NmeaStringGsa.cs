using System.Collections.Generic;

using GARRINIX.Positioning;

namespace GARRINIX.Nmea
{
    /// <summary>
    /// GPS dilution of precision and active satellites. The "Satellites In Use" and DOP values are critical in calculating
    /// position. Garmin units only report what the unit is using in the position solution whereas other units
    /// report all visible satellites.
    /// </summary>
    public sealed class NmeaStringGsa : NmeaString
    {
        /// <summary>
        /// GPS HDOP = Horizontal dilution of precision
        /// </summary>
        public double? Hdop { get; private set; }

        /// <summary>
        /// Mode1 - M = Manual, forced to operate in 2D or 3D
        ///			A = Automatic, 3D/2D
        /// </summary>
        public SatelliteSelection Mode1 { get; private set; }

        /// <summary>
        /// FixType determines what type of fix the unit has. 1 = fix not available,
        /// 2 = 2D, 3 = 3D.
        /// </summary>
        public FixType FixType { get; private set; }

        /// <summary>
        /// Position dilution of precision 
        /// </summary>
        public double? Pdop { get; private set; }

        /// <summary>
        /// Vertical dilution of precision
        /// </summary>
        public double? Vdop { get; private set; }

        /// <summary>
        /// Returns a read only collection of satellite IDs which are being used for the current position solution
        /// </summary>
        public IList<int> SatellitesInUse { get; private set; }

        public NmeaStringGsa(string talker, string message, string data, int checksum)
            : base(talker, message, data, checksum)
        {
            SatellitesInUse = new List<int>();
        }

        protected override void ParseData(string[] data)
        {
            // Nothing is read unless all 17 fields are present: mode, fix type, 12 satellite
            // slots, then PDOP, HDOP and VDOP. A shorter sentence leaves every property at its
            // default.
            if (data.Length >= 17)
            {
                Mode1 = GetMode1(data[0]);
                FixType = GetMode2(data[1]);
                
                // The 12 slots are at indexes 2 to 13. Empty or zero slots are skipped, so the
                // list holds only the ids that were reported, in slot order.
                for (var x = 0; x < 12; x++)
                {
                    var val = GetInt(data[2 + x]);
                    if (val != null && val != 0)
                    {
                        SatellitesInUse.Add(val.Value);
                    }
                }

                Pdop = GetDouble(data[14]);

                Hdop = GetDouble(data[15]);

                Vdop = GetDouble(data[16]);
            }


        }

    }
}
