using System;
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
            _terminal.SendText = "$JI";
            _terminal.SendCommand.Execute(null);

            Assert.True(Poll.Until(() => _port.Written.Contains("$JI\r\n")));
            Assert.True(Poll.Until(() => _textBox.Text.Contains("$>JI,1234567")), _textBox.Text);
            Assert.Contains(">> $JI", _textBox.Text);
            Assert.Null(_terminal.SendText);
        }

        [Fact]
        public void SendingWithNothingTypedWarnsAndSendsNothing()
        {
            _terminal.SendCommand.Execute(null);

            Assert.NotNull(_app.Notifications.WaitForToast(toast => toast.Message == Resources.TheCommandWasEmptyWarning));
            Assert.DoesNotContain("\r\n", _port.Written);
            Assert.DoesNotContain(">>", _textBox.Text);
        }

        public void Dispose()
        {
            _terminal.Cleanup();
        }
    }
}
