/*
 * The constructor connects to a test serial port, gets the terminal view model, gives it a test
 * text box for output and makes it visible. Dispose cleans the terminal up. One test types a
 * command and checks that it reaches the port with CR LF. It also checks that the echo and the
 * reply appear and that the input is cleared. Another test checks that an empty command raises a
 * warning toast, and that with the connection closed nothing is written or echoed. The last test
 * runs a separate terminal receiver host and checks that a two-byte reply is passed on through
 * DataProcessed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARRINIX.Tests.Helpers;
using Geode.Core.Properties;
using Geode.Core.Tests.Helpers;
using Geode.Core.ViewModel;
using Xunit;

namespace Geode.Core.Tests
{
    /// <summary>
    /// The terminal sends what the user types to the receiver and shows what comes back.
    /// </summary>
    [Collection(AppCollection.Name)]
    public sealed class TerminalTests : IDisposable
    {
        private readonly AppFixture _app;
        private readonly TestSerialPort _port;
        private readonly TestTextBox _textBox = new TestTextBox();
        private readonly ConsoleViewModel _terminal;

        public TerminalTests(AppFixture app)
        {
            _app = app;
            _app.Notifications.Clear();
            _port = _app.Connect();
            _terminal = _app.Container.Get<ConsoleViewModel>();
            _terminal.LoadTextBox(_textBox);
            _terminal.IsVisible = true;
        }

        [Fact]
        public void TypedCommandIsWrittenToThePortAndTheReplyShown()
        {
            // When $JAPP is written, the port gives this reply.
            _port.AnswerWith("$JAPP", "$>JAPP,WEB,2\r\n");

            _terminal.SendText = "$JAPP";
            _terminal.SendCommand.Execute(null);

            Assert.True(Poll.Until(() => _port.Written.Contains("$JAPP\r\n")));
            // The box's text is the failure message, so a failed poll shows what was received.
            Assert.True(Poll.Until(() => _textBox.Text.Contains("$>JAPP,WEB,2")), _textBox.Text);
            Assert.Contains(">> $JAPP", _textBox.Text);
            // The input is cleared after a send, so the next command starts empty.
            Assert.Null(_terminal.SendText);
        }

        [Fact]
        public void NothingIsSentWithoutACommandOrAnOpenConnection()
        {
            // SendText has not been set, so this sends an empty command.
            _terminal.SendCommand.Execute(null);

            Assert.NotNull(_app.Notifications.WaitForToast(toast => toast.Message == Resources.TheCommandWasEmptyWarning));

            _app.DeviceManager.CloseConnection();
            _terminal.SendText = "$JAPP";
            _terminal.SendCommand.Execute(null);

            Assert.NotNull(_app.Notifications.WaitForToast(toast => toast.Caption == Resources.FailedToSendCommand));
            Assert.DoesNotContain("$JAPP\r\n", _port.Written);
            // No ">>" echo appears at all, so a failed send is never shown as sent.
            Assert.DoesNotContain(">>", _textBox.Text);
        }

        [Fact]
        public void AnotherDevicesShortReplyIsPassedOn()
        {
            var port = new TestSerialPort();
            // This host runs on its own port, apart from the app's connection.
            using (var host = ReceiverScripts.Connect(port, h => h.RegisterReceiver<TerminalReceiver>(true)))
            {
                var passedOn = new List<byte>();
                // The list is locked on both sides, since the event may fire on another thread
                // while the poll reads it.
                host.Current.DataProcessed += (sender, e) => { lock (passedOn) passedOn.AddRange(e.Data); };

                port.Push("A\n");

                // "A\n" is two bytes, so a count of 2 means the whole reply was passed on.
                Assert.True(Poll.Until(() => { lock (passedOn) return passedOn.Count == 2; }, 1000));
            }
        }

        public void Dispose()
        {
            _terminal.Cleanup();
        }
    }
}
