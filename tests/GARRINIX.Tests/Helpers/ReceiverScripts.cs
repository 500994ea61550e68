using System;
using System.Linq;
using GARRINIX.Devices;
using Xunit;

namespace GARRINIX.Tests.Helpers
{
    /// <summary>
    /// Test helper: scripts a <see cref="TestSerialPort"/> to answer as a receiver does, and joins
    /// a port to a <see cref="GnssReceiverHost"/> as the app does (a SerialPortGnssDataProvider
    /// over the port, then detection).
    /// </summary>
    public static class ReceiverScripts
    {
        /// <summary>
        /// The CFG-PRT poll the u-blox receiver sends while detecting.
        /// </summary>
        private static readonly byte[] PollPortConfig = { 0xB5, 0x62, 0x06, 0x00, 0x00, 0x00, 0x06, 0x18 };

        /// <summary>
        /// CFG-PRT of UART 1 at 115200 8N1 (UBX+NMEA+RTCM in, UBX+NMEA out), then its ACK-ACK.
        /// </summary>
        private static readonly byte[] PortConfigReply =
        {
            0xB5, 0x62, 0x06, 0x00, 0x14, 0x00, 0x01, 0x00, 0x00, 0x00, 0xD0, 0x08, 0x00, 0x00, 0x00, 0xC2,
            0x01, 0x00, 0x07, 0x00, 0x03, 0x00, 0x00, 0x00, 0x00, 0x00, 0xC0, 0x7E,
            0xB5, 0x62, 0x05, 0x01, 0x02, 0x00, 0x06, 0x00, 0x0E, 0x37
        };

        /// <summary>
        /// Answers what a Geode (Hemisphere DF5r engine) receiver is asked while it is detected
        /// and polled: JT, the relayed battery and model queries, JSHOW (with the JK sent beside
        /// it), JNMEA, JK,SHOW (no subscriptions) and the JDIFF correction source poll.
        /// </summary>
        public static TestSerialPort AnswerAsHemisphere(this TestSerialPort port)
        {
            port.AnswerWith("$JT", "$>JT,DF5r,RTK\r\n");
            port.AnswerWith("$JRELAY,A,$PJSI,CFG,BAT", "$>PJSI,CFG,BAT,1\r\n");
            port.AnswerWith("$JRELAY,A,$PJSI,CFG,MODEL", "$>PJSI,CFG,MODEL,GNS3S\r\n");
            port.AnswerWith("$JSHOW", "$>JSHOW,BAUD,115200\r\n$>JSHOW,MASK,5\r\n$>JSHOW,THISPORT,PORTA\r\n$>JK,01/01/2030,0\r\n");
            port.AnswerWith("$JNMEA", "$>\r\n");
            port.AnswerWith("$JK,SHOW", "$>JK,SHOW,0,0,01/01/2030,0,0\r\n");
            port.AnswerWith("$JDIFF", "$>JDIFF,SBAS,SBAS\r\n");
            return port;
        }

        /// <summary>
        /// Answers the CFG-PRT poll as a u-blox receiver does.
        /// </summary>
        public static TestSerialPort AnswerAsUblox(this TestSerialPort port)
        {
            port.AnswerWith(data => data.SequenceEqual(PollPortConfig), PortConfigReply);
            return port;
        }

        /// <summary>
        /// Creates the host (which registers the Hemisphere receiver itself), registers the further
        /// receivers, gives it a Bluetooth provider over the port and detects, as the app's device
        /// manager does; asserts that a receiver was found.
        /// </summary>
        public static GnssReceiverHost Connect(TestSerialPort port, params Action<GnssReceiverHost>[] registrations)
        {
            var host = new GnssReceiverHost(new TestServiceProvider(), NullLogger.Instance);
            foreach (var register in registrations)
            {
                register(host);
            }

            host.UpdateDataProvider(new SerialPortGnssDataProvider(port, true));
            Assert.True(host.DetectReceiverType("Geode"));
            return host;
        }
    }
}
