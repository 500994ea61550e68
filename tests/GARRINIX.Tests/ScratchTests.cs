using System;
using System.Collections.Concurrent;
using GARRINIX.Positioning;
using GARRINIX.Tests.Helpers;
using Xunit;

namespace GARRINIX.Tests
{
    public class ScratchTests
    {
        [Fact]
        public void NonHexChecksum()
        {
            var port = new TestSerialPort().AnswerAsHemisphere();
            using (var host = ReceiverScripts.Connect(port))
            {
                var positions = new BlockingCollection<GnssPosition>();
                host.Current.GnssPositionReceived += (s, e) => positions.Add(e.Position);
                port.Push("$GPGGA,123519.00,4807.0380,N,01131.0000,E,1,08,0.9,545.4,M,46.9,M,,*6G\r\n");
                port.Push("$GPGGA,123520.00,4807.0400,N,01131.0000,E,1,08,0.9,545.4,M,46.9,M,,*6C\r\n");
                port.Push("$GPGGA,123521.00,4807.0420,N,01131.0000,E,1,08,0.9,545.4,M,46.9,M,,*6F\r\n");
                Assert.True(positions.TryTake(out var p1, 2000));
                Assert.Equal(48.117333, p1.Latitude, 5);
            }
        }
    }
}
