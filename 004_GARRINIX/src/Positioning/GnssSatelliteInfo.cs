/*
 * Builds the satellite list of a receiver, either copied from a given sequence or merged from NMEA
 * GSV and GSA sentences, and exposes the subset marked as used in the fix. GSV sentences supply
 * satellites and a count in view; GSA sentences then mark the satellites in use.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GARRINIX.Nmea;

namespace GARRINIX.Positioning
{
    public sealed class GnssSatelliteInfo
    {
        private readonly List<Satellite> _satellites;

        public GnssSatelliteInfo(IEnumerable<Satellite> satellites)
        {
            _satellites = new List<Satellite>(satellites);
        }

        internal GnssSatelliteInfo(IEnumerable<NmeaStringGsa> gsaStrings, IEnumerable<NmeaStringGsv> gsvStrings)
        {
            _satellites = new List<Satellite>();

            string lastTalker = null;
            // Each talker's total is added once per run of its sentences, since every sentence of
            // a GSV group repeats it; for example, GP, GP, GL with totals 10, 10, 7 gives 17.
            int? satelliteCount = 0;

            foreach (var gsvString in gsvStrings)
            {
                if (lastTalker == null || lastTalker != gsvString.Talker)
                    satelliteCount += gsvString.NumberOfSatellitesInView;

                lastTalker = gsvString.Talker;

                foreach (var satellite in gsvString.SatellitesInView)
                {
                    // Equality matches on Id, and differing talkers still count as equal when
                    // either is GN or null, so repeats are kept once and the first one seen wins.
                    if (!this._satellites.Contains(satellite))
                        this._satellites.Add(satellite);
                }
            }

            NumberOfSatellitesInView = satelliteCount;

            // The count is raised to the list size when more distinct satellites were parsed than
            // the sentences claimed.
            if (_satellites.Count > satelliteCount)
                NumberOfSatellitesInView = _satellites.Count;

            bool hadAtLeastOneGSA = false;

            foreach (var gsaString in gsaStrings)
            {
                hadAtLeastOneGSA = true;

                // GSA lists only IDs, matched by Id alone; an unknown ID is added with -1 for
                // elevation, azimuth and SNR.
                foreach (var satelliteId in gsaString.SatellitesInUse)
                {
                    var satellite = _satellites.FirstOrDefault(s => s.Id == satelliteId);

                    if (satellite != null)
                        satellite.UsedInFix = true;
                    else
                        this._satellites.Add(new Satellite(satelliteId, -1, -1, -1, gsaString.Talker) { UsedInFix = true });
                }
            }

            // Without any GSA, UsedInFix stays null (unknown) and SatellitesInFix is empty.
            if (hadAtLeastOneGSA)
            {
                foreach (var satellite in _satellites)
                {
                    if (!satellite.UsedInFix.HasValue)
                        satellite.UsedInFix = false;
                }
            }
        }

        /// <summary>
        /// Satellites that the device knows about.
        /// </summary>
        /// <value>The satellites.</value>
        public IList<Satellite> Satellites
        {
            get
            {
                return _satellites;
            }
        }

        public IList<Satellite> SatellitesInFix
        {
            get
            {
                return
                    this._satellites.Where(s => s.UsedInFix.HasValue ? s.UsedInFix.Value == true : false)
                        .ToList();
            }
        }

        public int? NumberOfSatellitesInView { get; private set; }

        public override string ToString()
        {
            var sb = new StringBuilder();

            // This prints the list size, not NumberOfSatellitesInView.
            sb.Append("Satellites In View: " + Satellites.Count).Append("\r\n");
            sb.Append("Satellites In Use: " + SatellitesInFix.Count).Append("\r\n");

            sb.Append("Channel Indexes:").Append("\r\n");
            sb.Append("\r\n");

            sb.Append("Satellites:").Append("\r\n");

            foreach (var satellite in Satellites)
            {
                if (satellite != null)
                    sb.Append(satellite).Append("\r\n");
            }

            return sb.ToString();
        }
    }
}
