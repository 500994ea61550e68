using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using GARRINIX.Tests.Helpers;
using Geode.Core.Services;
using Geode.Droid.Fragments;
using Geode.Droid.Tests.Helpers;
using Xunit;
using CoreResources = Geode.Core.Properties.Resources;

namespace Geode.Droid.Tests
{
    /// <summary>
    /// The TCP server's screen, from the home menu: its switch shares the connected Geode's sentences with a client on
    /// 127.0.0.1:43633, and turned off it closes the port.
    /// </summary>
    [Collection(DroidAppCollection.Name)]
    public sealed class TcpServerTests : IDisposable
    {
        private readonly DroidApp _app;

        public TcpServerTests(DroidApp app)
        {
            _app = app;
            _app.GoHome();
            _app.ConnectGeode();
        }

        [Fact]
        public void TheSwitch_SharesTheGeodesSentences_AndTurnedOffClosesThePort()
        {
            _app.ChooseFromHome("TCP server");
            var screen = _app.WaitForScreen<ConfigureTcpServerFragment>();
            Assert.Equal("127.0.0.1:43633", _app.OnMain(() => screen.View.FindViewById<TextView>(Resource.Id.tcp_server_address).Text));

            Toggle(screen, string.Format(CoreResources.EnabledTcpServerAtPlaceholder, "127.0.0.1:43633"));
            using (var client = new TcpClient("127.0.0.1", 43633))
            {
                var received = new StringBuilder();
                var buffer = new byte[4096];
                Assert.True(Poll.Until(() =>
                {
                    while (client.Available > 0)
                    {
                        received.Append(Encoding.ASCII.GetString(buffer, 0, client.GetStream().Read(buffer, 0, buffer.Length)));
                    }

                    return received.ToString().Contains("$GPGGA,");
                }, 15000), received.ToString());
            }

            Toggle(screen, CoreResources.DisabledTcpServer);
            Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", 43633));
        }

        /// <summary>
        /// Leaves the server off, as the other tests expect, when a test stopped with it on.
        /// </summary>
        public void Dispose()
        {
            var server = App.IoC.Get<ITcpServerService>();
            if (server.IsTcpServerEnabled)
            {
                server.DisableTcpServer();
            }
        }

        /// <summary>
        /// Taps the switch, and waits for the toast that tells the server's new state.
        /// </summary>
        private void Toggle(ConfigureTcpServerFragment screen, string told)
        {
            var toasts = Toast.Shown.Count;
            _app.OnMain(() => screen.View.FindViewById<SwitchCompat>(Resource.Id.tcp_server_toggle).PerformClick());
            var toast = CoreResources.TcpServer + Environment.NewLine + told;
            Assert.True(Poll.Until(() => Toast.Shown.Skip(toasts).Contains(toast), 10000), string.Join("|", Toast.Shown));
        }
    }
}
