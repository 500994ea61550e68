/*
 * Runs a SetMessageRateCommand against a test port that answers as a u-blox receiver. The tests
 * check the exact bytes written and how the reply decides the command's outcome.
 */
using System.Linq;
using GARRINIX.Devices.Commands;
using GARRINIX.Devices.Ublox;
using GARRINIX.Tests.Helpers;
using Xunit;

namespace GARRINIX.Tests
{
    /// <summary>
    /// UBX configuration commands to a detected u-blox receiver.
    /// </summary>
    public class UbloxCommandTests
    {
        /// <summary>
        /// CFG-MSG turning GSV off: B5 62, class 06, id 01, length 3, payload F0 03 00, CK_A CK_B.
        /// </summary>
        private static readonly byte[] GsvOff = { 0xB5, 0x62, 0x06, 0x01, 0x03, 0x00, 0xF0, 0x03, 0x00, 0xFD, 0x15 };

        /// <summary>
        /// xUnit builds a new instance of the test class for each test, so each test starts with a
        /// fresh port and its own scripted answers.
        /// </summary>
        private readonly TestSerialPort _port = new TestSerialPort().AnswerAsUblox();

        [Fact]
        public void CfgCommandIsFramedWithItsChecksumAndCompletesOnAckAck()
        {
            // The reply is sent only when the written data equals GsvOff byte for byte, checksum
            // included.
            _port.AnswerWith(data => data.SequenceEqual(GsvOff), new byte[] { 0xB5, 0x62, 0x05, 0x01, 0x02, 0x00, 0x06, 0x01, 0x0F, 0x38 });
            using (var host = ReceiverScripts.Connect(_port, h => h.RegisterReceiver<UbloxReceiver>()))
            {
                var command = new SetMessageRateCommand(UbloxNmeaMessages.Gsv, 0);

                var result = host.Current.SendCommand(command, true);

                // Last() is used because the host may already have written other frames while
                // connecting.
                Assert.Equal(GsvOff, _port.WrittenBytes.Last());
                Assert.True(result.CompletedSuccessfully);
                Assert.True(command.Acknowledged);
            }
        }

        [Fact]
        public void AckNakFailsTheCommand()
        {
            _port.AnswerWith(data => data.SequenceEqual(GsvOff), new byte[] { 0xB5, 0x62, 0x05, 0x00, 0x02, 0x00, 0x06, 0x01, 0x0E, 0x33 });
            using (var host = ReceiverScripts.Connect(_port, h => h.RegisterReceiver<UbloxReceiver>()))
            {
                var command = new SetMessageRateCommand(UbloxNmeaMessages.Gsv, 0);

                var result = host.Current.SendCommand(command, true);

                Assert.False(result.CompletedSuccessfully);
                Assert.IsType<ReceiverCommandFailedException>(result.Exception);
                Assert.False(command.Acknowledged);
            }
        }
    }
}
