/*
 * Pushes NMEA text into a TestSerialPort after ReceiverScripts.Connect has detected a Hemisphere
 * receiver on it. It collects the positions the receiver raises through Collect and checks the
 * values taken from GGA, RMC, GSA and GSV, the satellite info kept beside them, and which lines
 * are refused for bad checksums. One test calls NmeaString.TryParseString directly, with no port.
 */
using System.Collections.Concurrent;
using GARRINIX.Devices;
using GARRINIX.Nmea;
using GARRINIX.Positioning;
using GARRINIX.Tests.Helpers;
using Xunit;

namespace GARRINIX.Tests
{
    /// <summary>
    /// NMEA from the port of a detected Hemisphere receiver becomes positions.
    /// </summary>
    public class NmeaPositionTests
    {
        private readonly TestSerialPort _port = new TestSerialPort().AnswerAsHemisphere();

        [Fact]
        public void OneEpochOfGgaRmcGsaGsvGivesItsPosition()
        {
            using (var host = ReceiverScripts.Connect(_port))
            {
                // Subscribed before anything is pushed, so the position raised for the first epoch
                // cannot be missed.
                var positions = Collect(host.Current);

                // One epoch (S/W, RTK fixed, 3D, GGA counting 7 while GSA lists 8 of the 10 in
                // view); the next epoch's GGA closes it.
                _port.Push("$GPGGA,123519.00,3351.5160,S,15112.6470,W,4,07,0.9,545.4,M,46.9,M,1.0,0000*44\r\n" +
                           "$GPRMC,123519.00,A,3351.5160,S,15112.6470,W,022.4,084.4,230394,003.1,W*4C\r\n" +
                           "$GPGSA,A,3,04,05,09,12,24,25,29,31,,,,,2.5,1.3,2.1*37\r\n" +
                           "$GPGSV,3,1,10,04,45,120,42,05,30,045,40,09,60,300,45,12,15,200,35*77\r\n" +
                           "$GPGSV,3,2,10,24,50,090,44,25,20,270,38,29,70,010,47,31,10,330,30*76\r\n" +
                           "$GPGSV,3,3,10,02,05,150,,17,08,060,*73\r\n" +
                           "$GPGGA,123520.00,3351.5160,S,15112.6470,W,4,07,0.9,545.4,M,46.9,M,1.0,0000*4E\r\n");

                // Waits up to 2000 ms; the position only arrives once the second GGA ends the
                // epoch.
                Assert.True(positions.TryTake(out var position, 2000));
                // 3351.5160,S is 33 + 51.5160/60 = 33.8586 degrees, negated for south; the 7 is
                // the number of decimal places compared.
                Assert.Equal(-33.8586, position.Latitude, 7);
                // 15112.6470,W is 151 + 12.6470/60 = 151.2107833 degrees, negated for west.
                Assert.Equal(-151.2107833, position.Longitude, 7);
                Assert.Equal(545.4, position.SeaLevelAltitude, 7);
                Assert.Equal(FixQuality.RTK, position.FixQuality);
                Assert.Equal(FixType.ThreeDimensional, position.FixType);
                // The 8 comes from the GSA list, not from the 07 in the GGA.
                Assert.Equal(8, position.SatellitesInFix);
                // From the RMC speed field 022.4, which is in knots.
                Assert.Equal(22.4, position.Speed.Value.Knots, 7);
                // From the GSV total-in-view field, 10, which counts two satellites beyond the
                // eight in the fix.
                Assert.Equal(10, host.Current.SatelliteInfo.NumberOfSatellitesInView);
                Assert.Equal(8, host.Current.SatelliteInfo.SatellitesInFix.Count);
                // GP satellites are GPS (NMEA system ID 1), as the mock location's satellite types give them.
                Assert.All(host.Current.SatelliteInfo.Satellites, s => Assert.Equal(1, s.Gsid));
            }
        }

        [Fact]
        public void TryParseStringGivesFalseForABrokenLineAndReadsALineWithItsLineEnd()
        {
            // Empty, cut short, and with a checksum that is not hexadecimal.
            foreach (var line in new[] { "", "$GPGGA", "$GPGGA,123519.00*ZZ" })
            {
                Assert.False(NmeaString.TryParseString(line, out NmeaString _), line);
            }

            // The trailing line end is accepted, and the out parameter comes back as the GGA type.
            Assert.True(NmeaString.TryParseString(
                "$GPGGA,123519.00,3351.5160,S,15112.6470,W,4,07,0.9,545.4,M,46.9,M,1.0,0012*47\r\n", out NmeaStringGga gga));
            // The station ID is the 0012 field before the checksum, read as the number 12.
            Assert.Equal(12, gga.DiffRefStationId);
        }

        [Fact]
        public void SentencesWithBadChecksumsAreNotTaken()
        {
            using (var host = ReceiverScripts.Connect(_port))
            {
                var positions = Collect(host.Current);
                var failed = new BlockingCollection<NmeaEventArgs>();
                host.Current.NmeaChecksumFailed += (sender, e) => failed.Add(e);

                // Line by line, as the receiver sends them: the first GGA lost a digit on the way
                // (4807.0380 became 4807.9380), the second its checksum (6C became 6G).
                _port.Push("$GPGGA,123519.00,4807.9380,N,01131.0000,E,1,08,0.9,545.4,M,46.9,M,,*69\r\n");
                // G is not a hexadecimal digit, so this checksum cannot be checked at all.
                _port.Push("$GPGGA,123520.00,4807.0400,N,01131.0000,E,1,08,0.9,545.4,M,46.9,M,,*6G\r\n");
                _port.Push("$GPGGA,123521.00,4807.0420,N,01131.0000,E,1,08,0.9,545.4,M,46.9,M,,*6F\r\n");
                _port.Push("$GPGGA,123522.00,4807.0440,N,01131.0000,E,1,08,0.9,545.4,M,46.9,M,,*6A\r\n");

                // The first position taken comes from the 123521 line: 4807.0420,N = 48 +
                // 7.0420/60 = 48.1173667. It is raised when the 123522 line closes its epoch, and
                // the two bad lines give none.
                Assert.True(positions.TryTake(out var position, 2000));
                Assert.Equal(48.1173667, position.Latitude, 7);
                Assert.True(failed.TryTake(out var first, 2000));
                // Failures arrive in push order, and the reported text ends with the checksum,
                // without its line end.
                Assert.EndsWith("*69", first.NmeaStrings[0]);
                Assert.True(failed.TryTake(out var second, 2000));
                Assert.EndsWith("*6G", second.NmeaStrings[0]);
            }
        }

        /// <summary>
        /// The handler stays attached for the receiver's life, and the collection is unbounded, so
        /// every raised position is kept until it is taken.
        /// </summary>
        private static BlockingCollection<GnssPosition> Collect(IGnssReceiver receiver)
        {
            var positions = new BlockingCollection<GnssPosition>();
            receiver.GnssPositionReceived += (sender, e) => positions.Add(e.Position);
            return positions;
        }
    }
}
