/*
 * Runs the Bluetooth helpers against an adapter configured from an environment setting. The
 * fixture starts two receivers and lists five devices, giving each address a name, a receiver port
 * (or none) and a bond state. The tests use a broadcast receiver to list bonded devices, discover
 * the others and pair one. They use a data provider to connect, stream sentences, send a command
 * and disconnect. The provider must also report a stopped receiver and fail on addresses nothing
 * answers. One fixture instance serves the whole class, so its receivers and devices are shared by
 * every test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using GARRINIX.Tests.Helpers;
using Stubs.Geode;
using Xunit;

namespace SELVEREN.Common.Android.Tests
{
    /// <summary>
    /// The receiver stand-ins and the Bluetooth devices the adapter knows: Geodes reached through
    /// them (one bonded, two not, and one whose receiver a test stops), and a bonded device that
    /// nothing answers for.
    /// </summary>
    public sealed class BluetoothFixture : IDisposable
    {
        /// <summary>
        /// Device addresses used both in the device setting and by the tests to pick a device.
        /// </summary>
        public const string BondedGeode = "00:07:80:00:10:01";
        public const string UnbondedGeode = "00:07:80:00:10:02";
        public const string GeodeToPair = "00:07:80:00:10:03";
        public const string SilentDevice = "00:07:80:00:10:04";
        public const string GeodeThatGoesAway = "00:07:80:00:10:05";

        public BluetoothFixture()
        {
            // Port 0 is passed in, and the Port each receiver reports afterwards is the one the
            // device list uses.
            Receiver = new GeodeReceiver(0, GeodeReceiver.DefaultNmeaFile, GeodeReceiver.DefaultScriptFile);
            Receiver.Start();
            // A separate receiver for the device that a test stops, so stopping it leaves the
            // other devices' link in place.
            ReceiverThatGoesAway = new GeodeReceiver(0, GeodeReceiver.DefaultNmeaFile, GeodeReceiver.DefaultScriptFile);
            ReceiverThatGoesAway.Start();
            // Entries are separated by ';' and fields by '|': name, address, receiver port and
            // bond state. The silent device has an empty port, so nothing answers it, and both
            // unbonded devices share the first receiver.
            Environment.SetEnvironmentVariable(BluetoothAdapter.DevicesSetting,
                $"Geode 1001|{BondedGeode}|{Receiver.Port}|bonded;Geode 1002|{UnbondedGeode}|{Receiver.Port}|unbonded;" +
                $"Geode 1003|{GeodeToPair}|{Receiver.Port}|unbonded;Silent|{SilentDevice}||bonded;" +
                $"Geode 1005|{GeodeThatGoesAway}|{ReceiverThatGoesAway.Port}|bonded");
        }

        public GeodeReceiver Receiver { get; }

        public GeodeReceiver ReceiverThatGoesAway { get; }

        /// <summary>
        /// Fetched on each use through a new activity's Bluetooth service.
        /// </summary>
        public BluetoothAdapter Adapter => ((BluetoothManager)new Activity().GetSystemService(Context.BluetoothService)).Adapter;

        public void Dispose()
        {
            Receiver.Dispose();
            ReceiverThatGoesAway.Dispose();
        }
    }

    /// <summary>
    /// The jobs of SELVEREN.Common.Android on the Android stand-in: listing, discovering and pairing
    /// devices through the broadcast receiver, and the data link to a Geode.
    /// </summary>
    public class BluetoothTests : IClassFixture<BluetoothFixture>
    {
        private readonly BluetoothFixture _fixture;

        public BluetoothTests(BluetoothFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public async Task Receiver_ListsBondedDevices_DiscoversTheOthers_AndEndsTheScan()
        {
            using (var receiver = new BluetoothBroadcastReceiver(new Activity(), NullLogger.Instance))
            {
                var detected = new List<string>();
                var finished = 0;
                receiver.BluetoothDeviceDetected += (s, e) => detected.Add(e.Device.Address);
                receiver.DiscoveryFinished += (s, e) => finished++;

                var bonded = await receiver.PairedDevices();
                // The bonded list is read first, then a scan limited to 5 seconds returns the
                // devices it found.
                var found = await receiver.DiscoverBluetoothDevices(CancellationToken.None, TimeSpan.FromSeconds(5));

                Assert.Contains(BluetoothFixture.BondedGeode, bonded.Select(d => d.Address));
                Assert.DoesNotContain(BluetoothFixture.UnbondedGeode, bonded.Select(d => d.Address));
                Assert.Contains("Geode 1002", found.Select(d => d.Name));
                // The detected event fired once per found device, in the same order.
                Assert.Equal(found.Select(d => d.Address), detected);
                // The finished event fires exactly once, and the adapter is no longer scanning
                // afterwards.
                Assert.Equal(1, finished);
                Assert.False(_fixture.Adapter.IsDiscovering);
            }
        }

        [Fact]
        public async Task PairDevice_BondsAnUnbondedDevice()
        {
            using (var receiver = new BluetoothBroadcastReceiver(new Activity(), NullLogger.Instance))
            {
                var device = _fixture.Adapter.GetRemoteDevice(BluetoothFixture.GeodeToPair);
                Assert.Equal(Bond.None, device.BondState);

                // The token source cancels after 5000 ms, which bounds the wait for pairing.
                Assert.True(await receiver.PairDevice(device, new CancellationTokenSource(5000).Token));
                Assert.Contains(device, await receiver.PairedDevices());
            }
        }

        [Fact]
        public async Task DataProvider_StreamsTheReceiversSentences_SendsCommands_AndDisconnects()
        {
            var provider = new BluetoothDataProvider(_fixture.Adapter, new Activity(), NullLogger.Instance);
            var states = new List<BluetoothState>();
            var received = new StringBuilder();
            provider.StateChanged += (s, e) => states.Add(e.State);
            // Appends happen inside the builder's lock, the same lock Text takes, so the test's
            // reads never overlap a write.
            provider.DataAvailable += (s, e) =>
            {
                lock (received)
                {
                    received.Append(Encoding.ASCII.GetString(e.Data));
                }
            };

            await provider.Connect(BluetoothFixture.BondedGeode);
            Assert.Equal(BluetoothState.Connected, provider.State);
            // The receiver streams sentences without being asked, so the first "$GPGGA," shows
            // that the link carries data.
            Assert.True(Poll.Until(() => Text(received).Contains("$GPGGA,")));

            // The command is written as ASCII bytes ending in CR LF, which is also how the
            // expected answer ends.
            provider.Write(Encoding.ASCII.GetBytes("$JT\r\n"));
            Assert.True(Poll.Until(() => Text(received).Contains("$>JT,DF5r,RTK\r\n")));

            provider.Disconnect();
            // The first three state changes must be Connecting, Connected, then None; Take(3)
            // ignores any that come later.
            Assert.Equal(new[] { BluetoothState.Connecting, BluetoothState.Connected, BluetoothState.None }, states.Take(3));
            // The read that the closed socket ends is not reported as a lost link.
            Assert.False(Poll.Until(() => provider.State != BluetoothState.None, 500));
        }

        [Fact]
        public async Task ConnectionThread_ReportsTheLinkLost_WhenTheReceiverGoesAway()
        {
            var provider = new BluetoothDataProvider(_fixture.Adapter, new Activity(), NullLogger.Instance);
            var data = 0;
            provider.DataAvailable += (s, e) => Interlocked.Add(ref data, e.Data.Length);
            await provider.Connect(BluetoothFixture.GeodeThatGoesAway);
            // Data must flow before the receiver is stopped, so the failure that follows comes
            // from the lost link and not from the connect.
            Assert.True(Poll.Until(() => data > 0));

            _fixture.ReceiverThatGoesAway.Dispose();

            // Stopping the receiver ends the connection, and the provider must move to Failed.
            Assert.True(Poll.Until(() => provider.State == BluetoothState.Failed));
        }

        [Fact]
        public async Task Connect_ToAnAddressNoDeviceAnswers_FailsAsAndroidDoes()
        {
            var provider = new BluetoothDataProvider(_fixture.Adapter, new Activity(), NullLogger.Instance);

            // A bonded device with no receiver and an unknown address both throw
            // Java.IO.IOException; a malformed address throws IllegalArgumentException.
            await Assert.ThrowsAsync<Java.IO.IOException>(() => provider.Connect(BluetoothFixture.SilentDevice));
            await Assert.ThrowsAsync<Java.IO.IOException>(() => provider.Connect("00:07:80:00:99:99"));
            await Assert.ThrowsAsync<Java.Lang.IllegalArgumentException>(() => provider.Connect("not an address"));
            // After these three failed connects, the state is expected to remain Connecting.
            Assert.Equal(BluetoothState.Connecting, provider.State);
        }

        private static string Text(StringBuilder received)
        {
            // Reads under the same lock the DataAvailable handler appends under, so a poll never
            // sees an append in progress.
            lock (received)
            {
                return received.ToString();
            }
        }
    }
}
