using System;
using System.Net.Sockets;
using System.Text;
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
            _app.Notifications.Clear();
            _app.Connect();
            _screen = _app.Container.Get<ConfigureTcpServerViewModel>();
        }

        [Fact]
        public void ClientReceivesTheReceiversBytesWhileTheServerIsOn()
        {
            Toggle(true);
            Assert.NotNull(_app.Notifications.WaitForToast(t => t.Caption == Resources.TcpServer));
            Assert.True(_app.Settings.EnableTcpServer);

            using (var client = ConnectClient())
            {
                Assert.Contains(Sentence, Receive(client));

                Toggle(false);
                Assert.False(_app.Settings.EnableTcpServer);
                // The server closes its clients when turned off.
                Assert.True(IsClosed(client));
            }
        }

        [Fact]
        public void ClientKeepsReceivingAfterTheReceiverIsConnectedAgain()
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

        private void Toggle(bool on)
        {
            _screen.ToggleTcpServerCommand.Execute(null);
            Assert.True(Poll.Until(() => _screen.IsTcpServerEnabled == on));
        }

        /// <summary>
        /// Connects to the server once it listens.
        /// </summary>
        private TcpClient ConnectClient()
        {
            TcpClient client = null;
            Assert.True(Poll.Until(() =>
            {
                try
                {
                    client = new TcpClient();
                    client.Connect(_screen.IpAddress, _screen.Port);
                    return true;
                }
                catch (SocketException)
                {
                    client.Dispose();
                    return false;
                }
            }));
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

        /// <summary>
        /// Waits until the server has closed the client's connection.
        /// </summary>
        private static bool IsClosed(TcpClient client)
        {
            var buffer = new byte[4096];
            return Poll.Until(() =>
            {
                while (client.Available > 0)
                {
                    client.GetStream().Read(buffer, 0, buffer.Length);
                }

                return client.Client.Poll(0, SelectMode.SelectRead) && client.Available == 0;
            });
        }
    }
}
