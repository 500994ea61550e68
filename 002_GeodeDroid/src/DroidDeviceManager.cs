/*
 * Android device manager limited to Bluetooth serial devices. Discovery reports only devices whose
 * name contains "GEODE" in any case, first from the paired list and then from a timed scan; serial
 * discovery and port names come back empty. Opening a connection sets the mock location provider's
 * display name and closing clears it, and an unexpected port close also sends the user an error.
 * Pairing blocks on the Bluetooth receiver, while repair and unpairing are not supported.
 */
using Android.Bluetooth;
using Android.Content;
using Geode.Core;
using Geode.Core.IoC;
using Geode.Core.Model;
using Geode.Core.Properties;
using Geode.Core.ViewModel;
using Geode.Droid.GeodeService;
using Geode.Droid.Utilities;
using Geode.Droid.ViewModels;
using SELVEREN.Common.Android;
using SELVEREN.Common.IO.Ports;
using SELVEREN.Common.Logging;
using GARRINIX.Devices;
using Mvvm.Core.Notification;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Geode.Droid
{
    public class DroidDeviceManager : DeviceManagerBase
    {
        #region Constructors
        private const string GeodeName = "GEODE";

        private readonly GeodeServiceReceiver _deviceReceiver;
        private readonly ILoggerProvider _loggerProvider;
        private readonly IMockLocationProvider _mockLocationProvider;
        private readonly BluetoothBroadcastReceiver _receiver;

        /// <summary>
        /// Passed to every call of DiscoverBluetoothDevices; an active scan is stopped through
        /// AbortPendingDiscoveries instead.
        /// </summary>
        private readonly CancellationTokenSource _discoveryTokenSource = new();

        /// <summary>
        /// Holds the filtered result of the latest finished scan.
        /// </summary>
        private List<IConnectedDevice>? _devices;
        public DroidDeviceManager(ISmartSerialPortProvider smartSerialPortProvider,
                                    IGnssReceiverHost receiverHost,
                                    ILogger logger,
                                    ILoggerProvider loggerProvider,
                                    AppSettings settings,
                                    IMockLocationProvider mockLocationProvider) :
                                    base(smartSerialPortProvider, receiverHost, logger, settings)
        {
            _loggerProvider = loggerProvider;
            _mockLocationProvider = mockLocationProvider;
            _deviceReceiver = new GeodeServiceReceiver(this, logger);
            _receiver = new BluetoothBroadcastReceiver(App.CurrentActivity, logger);
        }
        #endregion Constructors

        #region Methods

        public override void AbortPendingDiscoveries() => _receiver.StopDiscovery();

        /// <summary>
        /// Raises live scan results one by one, with LastSeen set to now, and drops non-Geode
        /// names.
        /// </summary>
        private void BluetoothDeviceDetected(object sender, BluetoothDeviceEventArgs e)
        {
            if (IsGeodeDeviceName(e.Device.Name))
                RaiseBluetoothDeviceDetected(new ConnectedBTDevice(e.Device) { LastSeen = DateTime.Now });
        }

        public override void CloseConnection()
        {
            base.CloseConnection();
            _mockLocationProvider.SetDeviceDisplayName(null);
        }

        /// <summary>
        /// Pairs with an empty PIN and ignores whether that worked. Returns the Bluetooth address
        /// as the port name, and falls back to LastPortName only when Address is null.
        /// </summary>
        public override string? ConfigureBluetoothSerialPort(IConnectedDevice device)
        {
            PairDevice(device, string.Empty);
            return device.Address ?? device.LastPortName;
        }

        protected override void DataProviderPortChanged(SerialPortChangedEventArgs args)
        {
            base.DataProviderPortChanged(args);

            // Ignores any event without the closed flag; the flag is tested bitwise because event
            // types can be combined.
            if ((args.EventType & SerialPortChangedEventType.SerialPortClosed) != SerialPortChangedEventType.SerialPortClosed)
                return;

            // Acts only if the port is really closed. Base CloseConnection runs first, then the
            // display name is cleared.
            if (!args.Port.IsOpen)
            {
                CloseConnection();

                if (args.IsUnexpected)
                {
                    var gnssReceiverName = ReceiverHost.Current?.ReceiverName ?? Geode.Core.Properties.Resources.Unknown;
                    // The title is the connection-lost text, a space, then the receiver name, or
                    // the Unknown resource when no receiver is current.
                    var title = Android.App.Application.Context.GetString(Resource.String.connection_lost) + " " + gnssReceiverName;
                    var message = Android.App.Application.Context.GetString(Resource.String.trying_to_recover);

                    UserNotification.SendError(message, title);
                }
            }
        }

        public override async Task<IList<IConnectedDevice>> DiscoverBluetoothDevices()
        {
            try
            {
                // To avoid unnecessary delay waiting for
                // time out, first get the paired devices
                var pairedDevices = await _receiver.PairedDevices();
                // Paired devices are raised without LastSeen and may be raised again when the scan
                // finds them.
                foreach (var device in pairedDevices)
                    if (IsGeodeDeviceName(device.Name))
                        RaiseBluetoothDeviceDetected(new ConnectedBTDevice(device));

                // Subscribed only for the scan and removed after it returns, so detections arrive
                // while the two-minute scan runs.
                _receiver.BluetoothDeviceDetected += BluetoothDeviceDetected;

                // ConfigureAwait(false) lets the rest, including the unsubscribe, run off the
                // caller's context.
                var list = await _receiver.DiscoverBluetoothDevices(_discoveryTokenSource.Token, TimeSpan.FromMinutes(2)).ConfigureAwait(false);

                _devices = list.Where(x => IsGeodeDeviceName(x.Name)).Select(x => new ConnectedBTDevice(x) { LastSeen = DateTime.Now }).ToList<IConnectedDevice>();

                _receiver.BluetoothDeviceDetected -= BluetoothDeviceDetected;

                return _devices;
            }
            catch (Exception ex)
            {
                BluetoothExceptionHandler.SetHumanReadableMessage(ex);
                // Rethrown with its original stack once a readable message has been attached.
                throw;
            }
        }

        public override IList<IConnectedDevice> DiscoverSerialDevices()
        {
            return new List<IConnectedDevice>();
        }

        public override IList<string> GetSerialPortNames() => new List<string>();

        public override bool? IsBluetoothSerial(string portName) => true;

        /// <summary>
        /// Case-insensitive and matches anywhere in the name, so "MyGeode-7" passes; null or empty
        /// names fail. This is looser than the adapter's case-sensitive StartsWith("Geode") badge
        /// test.
        /// </summary>
        private bool IsGeodeDeviceName(string deviceName)
        {
            return !string.IsNullOrEmpty(deviceName) && deviceName.ToUpper().Contains(GeodeName);
        }

        public override GARRINIX.Devices.ISerialGnssDataProvider OpenConnection(IConnectedDevice device)
        {
            var provider = base.OpenConnection(device);

            _mockLocationProvider.SetDeviceDisplayName(device.DeviceName);

            return provider;
        }

        /// <summary>
        /// Only a ConnectedDeviceViewModel wrapping a ConnectedBTDevice can be paired; anything
        /// else returns false at once. The PIN is not used, and the call blocks until the
        /// receiver's pairing task finishes.
        /// </summary>
        public override bool PairDevice(IConnectedDevice device, string? pin)
        {
            if ((device as ConnectedDeviceViewModel)?.Device is not ConnectedBTDevice btDevice)
                return false;

            var task = _receiver.PairDevice(btDevice.Device, CancellationToken.None);

            return task.Result;
        }
        public override IDeviceInfo Repair(IConnectedDevice deviceInfo)
        {
            throw new NotSupportedException();
        }
        public override bool RepairSupported() => false;

        public override void SetupConnectedDevice(IConnectedDevice? device)
        { }

        public override bool Unpair(IConnectedDevice device, bool removePort = false)
        {
            throw new NotSupportedException();
        }

        #endregion Methods
    }
}
