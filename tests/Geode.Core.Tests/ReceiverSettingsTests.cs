/*
 * The constructor connects to a test serial port and makes it answer mask commands. Show opens a
 * settings screen, pushes its message on a stack and waits until the current group has loaded.
 * Dispose hides the stacked screens, last opened first. One test checks the root group's entries,
 * opens the advanced group as its own screen, changes the mask angle, saves, and waits for the
 * command on the port. The other test checks that with no connection the screen warns and closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARRINIX.Devices.Hemisphere;
using GARRINIX.Tests.Helpers;
using Geode.Core.Properties;
using Geode.Core.Tests.Helpers;
using Geode.Core.ViewModel;
using Xunit;

namespace Geode.Core.Tests
{
    /// <summary>
    /// The receiver settings screen lists the receiver's settings and sends the ones changed.
    /// </summary>
    [Collection(AppCollection.Name)]
    public sealed class ReceiverSettingsTests : IDisposable
    {
        private readonly AppFixture _app;
        private readonly TestSerialPort _port;
        /// <summary>
        /// A stack, so the group screen opened over the root is hidden before the root.
        /// </summary>
        private readonly Stack<ConfigureReceiverMessage> _shown = new Stack<ConfigureReceiverMessage>();

        public ReceiverSettingsTests(AppFixture app)
        {
            _app = app;
            _app.Notifications.Clear();
            _port = _app.Connect();
            // Any written command beginning with $JMASK, gets this reply, so mask commands sent
            // during the test are answered.
            _port.AnswerWith("$JMASK,", "$>\r\n");
        }

        [Fact]
        public void GroupsAreListedAndASavedChangeSendsItsCommand()
        {
            var root = Show(new ConfigureReceiverMessage()).Current;
            // Select keeps the screen's order, so the names are checked in the order they are
            // shown.
            Assert.Equal(new[] { "NMEA Talker ID", "NMEA Sentences", "Update Rate" }, root.Configurations.Select(c => c.DisplayName));
            Assert.Equal(new[] { "Advanced", "Manage Subscriptions", "NTRIP" }, root.Groups.Select(g => g.DisplayName));

            // Opening a group shows it as a screen of its own, as its card does.
            var advanced = Show(new ConfigureReceiverMessage(root.Groups[0].ConfigurationGroup)).Current;
            // The mask configuration has a single parameter, the numeric angle.
            var mask = advanced.Configurations.Single(c => c.Configuration.Key == HemisphereConfigurations.Mask);
            var angle = Assert.IsType<NumericParameterViewModel>(mask.Parameters.Single());
            // The test waits up to 20 seconds for the angle to read 5, so the change below comes
            // after the value has loaded.
            Assert.True(Poll.Until(() => !mask.IsWorking && angle.Value == 5, 20000));

            angle.Value = 10;
            Assert.True(advanced.SaveCommand.CanExecute(null));
            advanced.SaveCommand.Execute(null);

            // Saving 10 writes $JMASK,10 to the port, ending in CR LF.
            Assert.True(Poll.Until(() => _port.Written.Contains("$JMASK,10\r\n"), 20000));
            // Once saving finishes, the edit no longer counts as a change.
            Assert.True(Poll.Until(() => !angle.HasChanges, 20000));
        }

        [Fact]
        public void WithTheReceiverDisconnectedTheScreenWarnsAndCloses()
        {
            // The connection is closed before the screen is shown, so the screen opens with no
            // receiver.
            _app.DeviceManager.CloseConnection();

            var message = new ConfigureReceiverMessage();
            // This message is not pushed on the stack, since the screen closes by itself.
            message.Show();

            Assert.NotNull(_app.Notifications.WaitForUserNotification(n => n.Caption == Resources.ReceiverDisconnected));
            Assert.True(Poll.Until(() => !(_app.CurrentViewModel is ConfigureReceiverViewModel)));
        }

        public void Dispose()
        {
            while (_shown.Count > 0)
            {
                _shown.Pop().Hide();
            }
        }

        /// <summary>
        /// Shows the settings screen of the message and waits until its group is loaded.
        /// </summary>
        private ConfigureReceiverViewModel Show(ConfigureReceiverMessage message)
        {
            message.Show();
            _shown.Push(message);
            var screen = Assert.IsType<ConfigureReceiverViewModel>(_app.CurrentViewModel);
            Assert.True(Poll.Until(() => screen.Current != null && !screen.Current.IsWorking, 20000));
            return screen;
        }
    }
}
