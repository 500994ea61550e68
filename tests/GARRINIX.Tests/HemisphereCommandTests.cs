using System;
using System.Collections.Concurrent;
using GARRINIX.Devices;
using GARRINIX.Devices.Commands;
using GARRINIX.Devices.Hemisphere;
using GARRINIX.Tests.Helpers;
using Xunit;

namespace GARRINIX.Tests
{
    /// <summary>
    /// Settings sent to a detected Hemisphere receiver as $J commands.
    /// </summary>
    public class HemisphereCommandTests
    {
        private readonly TestSerialPort _port = new TestSerialPort().AnswerAsHemisphere();

        [Fact]
        public void SbasChangeWritesJwaasprnAndCompletesOnTheReply()
        {
            _port.AnswerWith("$JWAASPRN,", "$>\r\n");
            using (var host = ReceiverScripts.Connect(_port))
            {
                var receiver = (HemisphereReceiver)host.Current;

                receiver.SbasCorrectionMode = SBAS.EGNOS;

                Assert.Contains("$JWAASPRN,121,123,124,126,136\r\n", _port.Written);
                // Only a completed change is kept; otherwise reading it would ask the receiver
                // with a bare $JWAASPRN query, which this receiver leaves unanswered.
                Assert.Equal(SBAS.EGNOS, receiver.SbasCorrectionMode);
                Assert.DoesNotContain("$JWAASPRN\r\n", _port.Written);
            }
        }

        [Fact]
        public void AutoFrequencyIsSetWithAJfreqCommand()
        {
            _port.AnswerWith("$JFREQ,0", "$>\r\n");
            using (var host = ReceiverScripts.Connect(_port))
            {
                // The receiver leaves the JFREQ query unanswered, so AUTO is not known to be on.
                ((HemisphereReceiver)host.Current).SendAutoJFreqCommand();

                Assert.Contains("$JFREQ,0\r\n", _port.Written);
            }
        }

        [Fact]
        public void CommandWithoutReplyTimesOut()
        {
            using (var host = ReceiverScripts.Connect(_port))
            {
                var receiver = host.Current;
                var timedOut = new BlockingCollection<ReceiverCommand>();
                receiver.CommandTimeout += (sender, command) => timedOut.Add(command);
                var mask = HemisphereCommands.JMask.WithValue(10);
                mask.Timeout = TimeSpan.FromMilliseconds(100);

                // Not waiting here: a waiting SendCommand disposes the result when its own wait
                // ends, and a timeout check that starts later (a busy thread pool) then skips it.
                var result = receiver.SendCommand(mask, false);

                Assert.Contains("$JMASK,10\r\n", _port.Written);
                Assert.True(timedOut.TryTake(out var timedOutCommand, 5000));
                Assert.Same(mask, timedOutCommand);
                Assert.False(result.CompletedSuccessfully);
                Assert.IsType<TimeoutException>(result.Exception);
            }
        }
    }
}
