using System;
using System.Net.Sockets;
using System.Text;
using GARRINIX.Tests.Helpers;
using Geode.Core.Properties;
using Geode.Core.Tests.Helpers;
using Geode.Core.ViewModel;
using Xunit;

namespace Geode.Core.Tests
{
    /// <summary>
    /// The TCP server screen shares the receiver's data with clients on 127.0.0.1.
    /// </summary>
    [Collection(AppCollection.Name)]
    public sealed class TcpServerTests : IDisposable
    {
        private const string Sentence = "$GPGGA,123519.00,4807.0380,N,01131.0000,E,1,08,0.9,545.4,M,46.9,M,,*46\r\n";

        private readonly AppFixture _app;
        private readonly ConfigureTcpServerViewModel _screen;

        public TcpServerTests(AppFixture app)
        {
            _app = app;
            _app.Connect();
            _screen = _app.Container.Get<ConfigureTcpServerViewModel>();
        }

        [Fact]
        public void ClientReceivesTheReceiversBytesWhileTheServerIsOn()
        {
            Toggle(true);
            Assert.True(_app.Settings.EnableTcpServer);

            using (var client = ConnectClient())
            {
                Assert.Contains(Sentence, Receive(client));

                // Turning the server off closes the client's connection: reading comes to its end.
                Toggle(false);
                client.ReceiveTimeout = 5000;
                var buffer = new byte[4096];
                while (client.GetStream().Read(buffer, 0, buffer.Length) > 0)
                {
                }
            }

            Assert.False(_app.Settings.EnableTcpServer);
            Assert.Throws<SocketException>(() => ConnectClient());
        }

        [Fact]
        public void ClientReceivesTheBytesOfAReceiverConnectedAgain()
        {
            Toggle(true);
            _app.Connect();

            using (var client = ConnectClient())
            {
                Assert.Contains(Sentence, Receive(client));
            }
        }

        public void Dispose()
        {
            if (_screen.IsTcpServerEnabled)
            {
                Toggle(false);
            }
        }

        /// <summary>
        /// Turns the server on or off as the screen's switch does, and waits for the toast that
        /// tells it is done.
        /// </summary>
        private void Toggle(bool on)
        {
            _app.Notifications.Clear();
            _screen.ToggleTcpServerCommand.Execute(null);
            var toast = _app.Notifications.WaitForToast(t => t.Caption == Resources.TcpServer || t.Caption == Resources.TcpServerError);
            Assert.Equal(Resources.TcpServer, toast?.Caption);
            Assert.Equal(on, _screen.IsTcpServerEnabled);
        }

        private TcpClient ConnectClient()
        {
            var client = new TcpClient();
            client.Connect(_screen.IpAddress, _screen.Port);
            return client;
        }

        /// <summary>
        /// Pushes the sentence into the receiver's port until the client has it (the server takes
        /// the client on a worker thread, so the first pushes may come before it is listed).
        /// </summary>
        private string Receive(TcpClient client)
        {
            var received = new StringBuilder();
            var buffer = new byte[4096];
            Poll.Until(() =>
            {
                _app.Port.Push(Sentence);
                while (client.Available > 0)
                {
                    var count = client.GetStream().Read(buffer, 0, buffer.Length);
                    received.Append(Encoding.ASCII.GetString(buffer, 0, count));
                }

                return received.ToString().Contains(Sentence);
            });
            return received.ToString();
        }
    }
}
