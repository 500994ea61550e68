using System;
using System.Globalization;
using System.Linq;
using System.Text;
using GARRINIX.Tests.Helpers;

namespace Geode.Core.Tests.Helpers
{
    /// <summary>
    /// Test helper: scripts a <see cref="TestSerialPort"/> to answer as a Geode does, and writes the
    /// NMEA sentences a Geode sends.
    /// </summary>
    public static class GeodeScripts
    {
        /// <summary>
        /// Settings commands, which a Geode acknowledges with "$&gt;".
        /// </summary>
        private static readonly string[] Settings =
        {
            "$JASC,", "$JDIFF,", "$JDIFFX,", "$JMASK,", "$JMODE,", "$JNMEA,PRECISION,", "$JSIGNAL,", "$JWAASPRN,"
        };

        /// <summary>
        /// Answers as a Geode that outputs GGA and RMC once a second on the connected port and
        /// takes SBAS corrections: what it is asked while detected and polled (see
        /// <see cref="ReceiverScripts.AnswerAsHemisphere"/>), the $JI receiver information the device
        /// manager asks for once connected, the queries the receiver settings read, and the
        /// settings commands they send and save.
        /// </summary>
        public static TestSerialPort AnswerAsGeode(this TestSerialPort port)
        {
            // The queries come first, as the first matching answer wins and their settings
            // commands start alike.
            port.AnswerWith(Exactly("$JDIFFX,INCLUDE"), Encoding.ASCII.GetBytes("$>JDIFFX,INCLUDE,SBAS\r\n"));
            port.AnswerWith(Exactly("$JNMEA,PRECISION"), Encoding.ASCII.GetBytes("$>JNMEA,PRECISION,8\r\n"));
            port.AnswerWith(Exactly("$JWAASPRN"), Encoding.ASCII.GetBytes("$>JWAASPRN,AUTO\r\n"));
            port.AnswerWith("$JSHOW", "$>JSHOW,BAUD,115200\r\n$>JSHOW,MASK,5\r\n$>JSHOW,THISPORT,PORTA\r\n" +
                                      "$>JSHOW,ASC,GPGGA,1.0\r\n$>JSHOW,ASC,GPRMC,1.0\r\n$>JK,01/01/2030,0\r\n");
            port.AnswerWith("$JSAVE", "$> Saving Configuration. Please Wait...\r\n$> Save Complete\r\n");
            port.AnswerWith("$JI", "$>JI,1234567,1,4.0,25122020,01/01/2020,01/01/2030,1.0Aa01,1.0\r\n");
            foreach (var setting in Settings)
            {
                port.AnswerWith(setting, "$>\r\n");
            }

            port.AnswerAsHemisphere();
            return port;
        }

        /// <summary>
        /// Gives the sentence with its $, checksum and line end.
        /// </summary>
        public static string Sentence(string body)
        {
            var checksum = body.Aggregate(0, (sum, c) => sum ^ c);
            return $"${body}*{checksum:X2}\r\n";
        }

        /// <summary>
        /// Gives one epoch's GGA (a fix of the given GGA quality, 8 satellites) and RMC at the given
        /// time and place.
        /// </summary>
        public static string Epoch(DateTime time, double latitude, double longitude, double altitude, int fixQuality)
        {
            var clock = time.ToString("HHmmss.ff", CultureInfo.InvariantCulture);
            var lat = Angle(latitude, 2) + (latitude < 0 ? ",S" : ",N");
            var lon = Angle(longitude, 3) + (longitude < 0 ? ",W" : ",E");
            var builder = new StringBuilder();
            builder.Append(Sentence(string.Format(CultureInfo.InvariantCulture,
                "GPGGA,{0},{1},{2},{3},08,0.9,{4:0.0},M,46.9,M,,", clock, lat, lon, fixQuality, altitude)));
            builder.Append(Sentence(string.Format(CultureInfo.InvariantCulture,
                "GPRMC,{0},A,{1},{2},000.0,000.0,{3},003.1,W", clock, lat, lon, time.ToString("ddMMyy", CultureInfo.InvariantCulture))));
            return builder.ToString();
        }

        /// <summary>
        /// Matches a written command of exactly this text (a query, without the fields its
        /// settings command adds).
        /// </summary>
        private static Func<byte[], bool> Exactly(string command)
        {
            return data => Encoding.ASCII.GetString(data).Trim() == command;
        }

        /// <summary>
        /// Writes degrees as NMEA's (d)ddmm.mmmm, without the sign.
        /// </summary>
        private static string Angle(double degrees, int degreeDigits)
        {
            degrees = Math.Abs(degrees);
            var whole = Math.Floor(degrees);
            var minutes = (degrees - whole) * 60;
            return whole.ToString(new string('0', degreeDigits), CultureInfo.InvariantCulture) +
                   minutes.ToString("00.0000", CultureInfo.InvariantCulture);
        }
    }
}
