using System.Collections.Generic;
using System.Collections.ObjectModel;

using GARRINIX.Positioning;

namespace GARRINIX.Nmea
{
    /// <summary>
    /// GPS satellites in view. Note that there can be more than one GSV message for a cycle depending on the
    /// number of visible satellites and the unit. This class will provide access to only one GSV message at a time.
    /// </summary>
    public sealed class NmeaStringGsv : NmeaString
    {
        private readonly List<Satellite> _satellitesInView;

        public NmeaStringGsv(string talker, string message, string data, int checksum)
            : base(talker, message, data, checksum)
        {
            _satellitesInView = new List<Satellite>();
        }

        /// <summary>
        /// MessageNumber is the number of the message that was parsed.
        /// </summary>
        public int? MessageNumber { get; private set; }

        /// <summary>
        /// NumberOfMessages specifies the total number of messages
        /// </summary>
        public int? NumberOfMessages { get; private set; }

        /// <summary>
        /// NumberOfSatellitesInView specifies how many satellites are currently in view
        /// </summary>
        public int? NumberOfSatellitesInView { get; private set; }

        /// <summary>
        /// A read only copy of the Satellites in this NMEA string
        /// </summary>
        public ReadOnlyCollection<Satellite> SatellitesInView { get { return new ReadOnlyCollection<Satellite>(_satellitesInView); } }

        protected override void ParseData(string[] data)
        {
            // we need at least 3 pieces of data here
            if (data.Length >= 3)
            {
                // the GSV message is very interesting. Here we get the basic message information
                NumberOfMessages = GetInt(data[0]);
                MessageNumber = GetInt(data[1]);
                NumberOfSatellitesInView = GetInt(data[2]);
            }

            // after we're done getting the basic message information, we need to check to see if we do
            // actually have satellite information we can parse. This is trivial as GSV messages give us 4
            // fields per satellite and maximum of 4 satellites, so we subtract the 3 fields from each message
            // to avoid parsing errors.
            var numberOfSatellites = (data.Length - 3) / 4;
            var offset = 3;

            // now we will continue parsing the messages
            for (var x = 1; x <= numberOfSatellites; x++)
            {
                // The offset advances by 4 for every group, even when a satellite is dropped, so
                // the later groups stay aligned.
                var prn = GetInt(data[offset]);
                offset++; // 1
                var elevation = GetInt(data[offset]);
                offset++; // 2
                var azimuth = GetInt(data[offset]);
                offset++; // 3
                var signalToNoiseRatio = GetInt(data[offset]);
                offset++; // 4

                // A satellite is kept only when its id, elevation and azimuth all parse. A missing
                // signal-to-noise value is stored as -1.
                if (prn != null && elevation != null && azimuth != null)
                {
                    // create a new satellite object
                    var satellite = new Satellite(prn.Value, elevation.Value, azimuth.Value, signalToNoiseRatio ?? -1, Talker);

                    // add the satellite to the collection
                    _satellitesInView.Add(satellite);
                }
            }
        }
    }
}
