using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using GARRINIX.Devices;
using GARRINIX.Devices.Hemisphere;
using GARRINIX.Ntrip;
using GARRINIX.Properties;
using GARRINIX.Tests.Helpers;
using Stubs.Ntrip;
using Xunit;

namespace GARRINIX.Tests.Ntrip
{
    /// <summary>
    /// The NTRIP client's jobs against the replacement caster on 127.0.0.1, joined as the app joins them: the
    /// source table through <see cref="NtripSourceTable.Fetch"/>, the correction stream through the
    /// <see cref="NtripController"/> of a Hemisphere receiver (as <see cref="INtripDevice"/>) fed through a test port.
    /// </summary>
    public class NtripClientTests : IDisposable
    {
        private const string MountPoint = "GEODE32";
        private const string UserName = "surveyor";
        private const string Password = "secret";
        private static readonly byte[] Loopback = { 127, 0, 0, 1 };

        private readonly string _correctionsFile = Path.GetTempFileName();
        private readonly byte[] _corrections;
        private readonly NtripCaster _caster;
        private readonly LoopbackSocketProvider _socketProvider = new LoopbackSocketProvider();
        private readonly TestSerialPort _port = new TestSerialPort();
        private HemisphereReceiver _receiver;

        public NtripClientTests()
        {
            // Stands for an RTCM stream: more than one caster chunk, every byte above ASCII so it can be told
            // apart from the commands the receiver is sent.
            _corrections = Enumerable.Range(0, 700).Select(i => (byte) (0x80 + i % 0x7F)).ToArray();
            File.WriteAllBytes(_correctionsFile, _corrections);
            _caster = new NtripCaster(0, new[]
            {
                new NtripMountPoint(MountPoint, "RTCM 3.2"),
                new NtripMountPoint("OPEN", "RTCM 3.0", "N")
            }, UserName, Password, _correctionsFile);
            _caster.Start();
        }

        public void Dispose()
        {
            _receiver?.Dispose();
            _caster.Dispose();
            File.Delete(_correctionsFile);
        }

        [Fact]
        public async Task FetchingTheSourceTableListsTheMountPoints()
        {
            var table = await NtripSourceTable.Fetch(Loopback, _caster.Port, _socketProvider, NullLogger.Instance, true);

            Assert.Equal(new[] { "GEODE32 RTCM 3.2 B", "OPEN RTCM 3.0 N" },
                table.Streams.Select(s => $"{s.MountPoint} {s.Format} {s.Authentication}"));
        }

        [Fact]
        public void SourceTableIsReadAlikeUnderACommaDecimalCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
            try
            {
                var table = NtripSourceTable.FromString("SOURCETABLE 200 OK\r\n" +
                    "CAS;caster.example;2101;EXAMPLE;Operator;0;FRA;48.85;2.35;;0;\r\n" +
                    "STR;GEODE32;GEODE32;RTCM 3.2;;;;;;48.85;2.35;1;;;;B;;\r\nENDSOURCETABLE\r\n", NullLogger.Instance);

                Assert.Equal(48.85, table.Casters.Single().Latitude);
                var stream = table.Streams.Single();
                Assert.Equal(new[] { "48.85", "2.35", "B" }, new[] { stream.Latitude, stream.Longitude, stream.Authentication });
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public async Task ConnectingStreamsCorrectionsToTheReceiverAndItsGgaToTheCaster()
        {
            var controller = await ConnectAsync();

            Assert.True(Poll.Until(() => CorrectionsWritten().Take(_corrections.Length).SequenceEqual(_corrections)));
            Assert.Contains(Gga(1).TrimEnd(), _caster.GgaSentences);
            Assert.Equal(NtripState.Connecting, controller.State);

            _port.Push(Gga(4));

            Assert.True(Poll.Until(() => controller.State == NtripState.CorrectionsApplied));
        }

        [Fact]
        public async Task WrongCredentialsGiveTheUnauthorizedError()
        {
            var controller = DetectReceiver().NtripController;

            var error = await Assert.ThrowsAnyAsync<Exception>(() => controller.Connect(Loopback, _caster.Port,
                MountPoint, NTripAuthenticationType.Basic, new NetworkCredential(UserName, "wrong"), false));

            Assert.Contains(Resources.NtripUnauthorized, error.Message);
            Assert.False(controller.Connected);
        }

        [Fact]
        public async Task ADroppedConnectionIsReportedAndRestored()
        {
            var controller = await ConnectAsync();
            // The GGA of the request and the first of the ten-second GGA loop; the next one is the reconnect's.
            Assert.True(Poll.Until(() => _caster.GgaSentences.Count == 2));

            _caster.DropConnections();

            Assert.True(Poll.Until(() => _caster.GgaSentences.Count > 2));
            lock (controller.StatusLog)
            {
                Assert.Contains(controller.StatusLog, entry => entry.Item2 == LogLevel.Warn);
            }
            Assert.True(controller.Connected);

            // After the caster ends the stream in order and takes the reconnect, a new fix is the one the next
            // reconnect sends.
            _caster.CloseConnections();
            Assert.True(Poll.Until(() => _caster.GgaSentences.Count > 3));
            _port.Push(Gga(4));
            Assert.True(Poll.Until(() => controller.State == NtripState.CorrectionsApplied));
            _caster.DropConnections();
            Assert.True(Poll.Until(() => _caster.GgaSentences.Contains(Gga(4).TrimEnd())));
        }

        [Fact]
        public async Task ACasterThatClosesIsReportedAsALostConnection()
        {
            var controller = await ConnectAsync();
            var lost = false;
            _receiver.Error += (sender, e) => lost |= e.Exception.Message == Resources.LostNtripConnectionError;

            // An orderly close; the caster does not come back, so the controller's reconnects fail.
            _caster.Dispose();

            Assert.True(Poll.Until(() => lost));
            Assert.False(controller.Connected);
        }

        /// <summary>
        /// Detects the receiver on the test port, which answers the detection query as a Hemisphere receiver.
        /// </summary>
        private INtripDevice DetectReceiver()
        {
            _port.AnswerAsHemisphere();
            _receiver = new HemisphereReceiver(NullLogger.Instance, _socketProvider);
            Assert.Equal(DetectionResult.Success, _receiver.Detect(new SerialPortGnssDataProvider(_port, true)));
            return _receiver;
        }

        /// <summary>
        /// Connects the receiver's controller to the Basic mount point, sending the receiver's GGA.
        /// </summary>
        private async Task<NtripController> ConnectAsync()
        {
            var controller = DetectReceiver().NtripController;
            var connecting = controller.Connect(Loopback, _caster.Port, MountPoint, NTripAuthenticationType.Basic,
                new NetworkCredential(UserName, Password), true);
            // The stream waits for the receiver's next GGA before it sends its request.
            _port.Push(Gga(1));
            await connecting;
            return controller;
        }

        /// <summary>
        /// The bytes written to the receiver's port other than the ASCII commands, in order.
        /// </summary>
        private byte[] CorrectionsWritten()
        {
            return _port.WrittenBytes.Where(b => b.Length > 0 && b[0] >= 0x80).SelectMany(b => b).ToArray();
        }

        /// <summary>
        /// A GGA sentence with the fix quality given (1 autonomous, 4 RTK fixed), with its checksum and line end.
        /// </summary>
        private static string Gga(int fixQuality)
        {
            var body = $"GPGGA,123519.00,4807.0380,N,01131.0000,E,{fixQuality},08,0.9,545.4,M,46.9,M,,";
            var checksum = body.Aggregate(0, (sum, c) => sum ^ c);
            return $"${body}*{checksum:X2}\r\n";
        }
    }
}
