using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;
using GARRINIX.Devices.Hemisphere;
using GARRINIX.Tests.Helpers;
using Xunit;

namespace GARRINIX.Tests
{
    /// <summary>
    /// Capture of the receiver's data to a file.
    /// </summary>
    public class CaptureTests
    {
        [Fact]
        public async Task NmeaCaptureWritesReceivedSentencesToAFile()
        {
            const string gga = "$GPGGA,123519.00,4807.0380,N,01131.0000,E,1,08,0.9,545.4,M,46.9,M,,*69";
            var port = new TestSerialPort().AnswerAsHemisphere();
            var folder = Directory.CreateTempSubdirectory("garrinix-capture").FullName;
            using (var host = ReceiverScripts.Connect(port))
            {
                var receiver = (HemisphereReceiver)host.Current;
                receiver.CaptureDataStream = new CaptureDataStream(host, folder);
                receiver.CaptureDataStream.UpdateReceiver();
                var processed = new BlockingCollection<string>();
                receiver.DataProcessed += (sender, e) => processed.Add(e.Message);

                // Enabling starts a 3 s no-data check (async void); started off the test's
                // synchronisation context the test does not wait it out.
                await Task.Run(() => receiver.CaptureDataStream.EnableNmea());
                port.Push(gga + "\r\n");
                Assert.True(processed.TryTake(out _, 2000));
                var fileName = await receiver.CaptureDataStream.DisableDataCapture();

                Assert.Equal(new[] { gga }, File.ReadAllLines(Path.Combine(folder, fileName)));
            }

            Directory.Delete(folder, true);
        }
    }
}
