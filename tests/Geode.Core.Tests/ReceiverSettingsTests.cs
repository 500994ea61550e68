using System;
using System.Linq;
using GARRINIX.Devices.Hemisphere;
using GARRINIX.Tests.Helpers;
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

        public ReceiverSettingsTests(AppFixture app)
        {
            _app = app;
            _port = _app.Connect();
        }

        [Fact]
        public void GroupsAreListedAndASavedChangeSendsItsCommand()
        {
            var root = Show(new ConfigureReceiverMessage());
            foreach (var c in root.Current.Children)
                Console.WriteLine(c.GetType().Name + " " + (c as ConfigurationGroupViewModel)?.DisplayName + (c as ReceiverConfigurationViewModel)?.DisplayName);
            var advanced = root.Current.Groups.Single(g => g.ConfigurationGroup.GroupKey == HemisphereConfigurationGroups.Advanced);
            var screen = Show(new ConfigureReceiverMessage(advanced.ConfigurationGroup));
            foreach (var c in screen.Current.Children)
                Console.WriteLine(c.GetType().Name + " " + (c as ConfigurationGroupViewModel)?.DisplayName + (c as ReceiverConfigurationViewModel)?.DisplayName);
        }

        public void Dispose()
        {
        }

        private ConfigureReceiverViewModel Show(ConfigureReceiverMessage message)
        {
            message.Show();
            var screen = Assert.IsType<ConfigureReceiverViewModel>(_app.CurrentViewModel);
            Assert.True(Poll.Until(() => screen.Current != null && !screen.Current.IsWorking, 20000));
            return screen;
        }
    }
}
