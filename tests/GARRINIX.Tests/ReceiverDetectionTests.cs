/*
 * Checks which receiver GnssReceiverHost settles on for a scripted or a silent TestSerialPort. It
 * also checks that Hemisphere correction-source polling resumes after the receiver is disabled and
 * detected again, and what a failed detection leaves behind.
 */
using System.Linq;
using GARRINIX.Devices;
using GARRINIX.Devices.Hemisphere;
using GARRINIX.Devices.Ublox;
using GARRINIX.Properties;
using GARRINIX.Tests.Helpers;
using Xunit;

namespace GARRINIX.Tests
{
    /// <summary>
    /// GnssReceiverHost finds which registered receiver is on the port.
    /// </summary>
    public class ReceiverDetectionTests
    {
        [Fact]
        public void HemisphereReceiverIsPickedWhenThePortAnswersAsOne()
        {
            var port = new TestSerialPort().AnswerAsHemisphere();

            // The u-blox receiver is registered in front, so it is probed first and must be passed
            // over.
            using (var host = ReceiverScripts.Connect(port, h => h.RegisterReceiver<UbloxReceiver>()))
            {
                var receiver = Assert.IsType<HemisphereReceiver>(host.Current);
                Assert.Equal(Resources.GeodeReceiverName, receiver.ReceiverName);
                Assert.Equal(GpsEngine.DF5r, receiver.InfoCommand.GpsEngine);
                Assert.Equal("GNS3S", receiver.GeodeModel);
                Assert.Contains("$JT\r\n", port.Written);
                // A successful detection leaves the port open; in the silent case the port ends
                // closed.
                Assert.True(port.IsOpen);
            }
        }

        [Fact]
        public void CorrectionSourcePollingGoesOnAfterTheReceiverIsDetectedAgain()
        {
            var port = new TestSerialPort().AnswerAsHemisphere();
            using (var host = ReceiverScripts.Connect(port))
            {
                // As a baud rate change does: the receiver is disabled, then detected again on a
                // new provider over its port.
                var receiver = host.Current;
                receiver.Disable();
                var provider = new SerialPortGnssDataProvider(port, true);
                provider.Enable();
                // Detect is called on the receiver itself, not through the host, with a provider
                // that is already enabled.
                Assert.Equal(DetectionResult.Success, receiver.Detect(provider));

                // Counts the $JDIFF polls written so far; any later count above it can only come
                // from polling after the second Detect.
                var polls = port.Written.Count(text => text == "$JDIFF\r\n");
                Assert.True(Poll.Until(() => port.Written.Count(text => text == "$JDIFF\r\n") > polls));
            }
        }

        [Fact]
        public void SilentPortIsReportedAsNoData()
        {
            var port = new TestSerialPort();
            var host = new GnssReceiverHost(new TestServiceProvider(), NullLogger.Instance);
            var provider = new SerialPortGnssDataProvider(port, true);
            host.UpdateDataProvider(provider);

            // Nothing is scripted on this port, so the probe goes unanswered and detection fails.
            Assert.False(host.DetectReceiverType("Geode"));

            Assert.Null(host.Current);
            // Exactly one result, NoData, is recorded for this provider.
            Assert.Equal(new[] { DetectionResult.NoData }, host.GetDetectionResults(provider));
            // The $JT probe was still written before the wait ran out.
            Assert.Contains("$JT\r\n", port.Written);
            Assert.False(port.IsOpen);
        }
    }
}
