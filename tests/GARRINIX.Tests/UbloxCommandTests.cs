/*
 * Drives a u-blox receiver with UBX frames written to a TestSerialPort. The receiver is registered
 * ahead of the host's own and is detected through the scripted CFG-PRT poll. The port's scripted
 * replies decide each command's outcome: completion on one reply, failure on another, and a
 * factory reset whose last frame is checked.
 */
using System.Linq;
using System.Threading.Tasks;
using GARRINIX.Devices.Commands;
using GARRINIX.Devices.Configurations;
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

        private readonly TestSerialPort _port = new TestSerialPort().AnswerAsUblox();

        [Fact]
        public void CfgCommandIsFramedWithItsChecksumAndCompletesOnAckAck()
        {
            // Registered after AnswerAsUblox's poll answer; only an exact GsvOff write matches it.
            _port.AnswerWith(data => data.SequenceEqual(GsvOff), new byte[] { 0xB5, 0x62, 0x05, 0x01, 0x02, 0x00, 0x06, 0x01, 0x0F, 0x38 });
            using (var host = ReceiverScripts.Connect(_port, h => h.RegisterReceiver<UbloxReceiver>()))
            {
                var command = new SetMessageRateCommand(UbloxNmeaMessages.Gsv, 0);

                var result = host.Current.SendCommand(command, true);

                // The frame written by SendCommand is the last write, and it must match GsvOff
                // byte for byte.
                Assert.Equal(GsvOff, _port.WrittenBytes.Last());
                Assert.True(result.CompletedSuccessfully);
                Assert.True(command.Acknowledged);
            }
        }

        [Fact]
        public async Task FactoryResetSavesTheDefaultsLast()
        {
            // ACK-ACK for CFG-MSG, CFG-PRT, CFG-CFG, CFG-NAV5 and CFG-GNSS; the version poll goes unanswered.
            foreach (byte id in new byte[] { 0x01, 0x00, 0x09, 0x24, 0x3E })
            {
                var ack = new byte[] { 0xB5, 0x62, 0x05, 0x01, 0x02, 0x00, 0x06, id, 0, 0 };
                // Fills CK_A and CK_B, the UBX 8-bit Fletcher checksum over class, id, length and
                // payload (indices 2 to 7); byte additions wrap modulo 256.
                for (var i = 2; i < 8; i++)
                {
                    ack[8] += ack[i];
                    ack[9] += ack[8];
                }
                // Matches any CFG frame with this id, whether poll or set. The exact CFG-PRT poll
                // still gets the port reply, because the earlier-registered answer wins.
                _port.AnswerWith(data => data.Length > 6 && data[2] == 0x06 && data[3] == id, ack);
            }
            using (var host = ReceiverScripts.Connect(_port, h => h.RegisterReceiver<UbloxReceiver>()))
            {
                // Single throws unless configuration 8 has exactly one parameter, and the cast
                // needs that parameter to be a button.
                var reset = (ButtonConfigurationParameter)host.Current.GetConfiguration(8).Parameters.Single();

                await reset.Actions[0].Action(host.Current);

                // CFG-CFG saving every section follows the GNSS system configuration.
                var last = _port.WrittenBytes.Last();
                Assert.Equal(new byte[] { 0x06, 0x09 }, last.Skip(2).Take(2));
                // Byte 10 is the first save-mask byte, after the six-byte header and the four-byte
                // clear mask.
                Assert.Equal(0xFF, last[10]);
                // The GNSS configuration frame must have been written earlier in the reset.
                Assert.Contains(_port.WrittenBytes, b => b[2] == 0x06 && b[3] == 0x3E);
            }
        }

        [Fact]
        public void AckNakFailsTheCommand()
        {
            // Same frame as the first test; only the scripted reply differs, and it turns the
            // result into a failure.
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
