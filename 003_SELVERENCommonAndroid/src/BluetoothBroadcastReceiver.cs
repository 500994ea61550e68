/*
 * Tracks Android Bluetooth discovery and bonding by listening for system broadcasts and turning
 * them into events, a device list and awaitable tasks. The constructor registers for found-device,
 * bond-change and discovery start and finish broadcasts on the application context, and Dispose
 * unregisters them. DiscoverBluetoothDevices waits on a semaphore that OnReceive releases when
 * discovery finishes. MonitorDiscovery polls the adapter as a watchdog: it cancels a discovery
 * that runs past the timeout and releases that semaphore itself if no finish broadcast follows.
 * PairDevice works the same way with a second semaphore, which is released on any bond state other
 * than bonding.
 */
using System.Collections.Generic;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Runtime;
using SELVEREN.Common.Logging;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using Activity = Android.App.Activity;

namespace SELVEREN.Common.Android
{
    public class BluetoothBroadcastReceiver : BroadcastReceiver
    {
        private readonly BluetoothAdapter _adapter;
        /// <summary>
        /// Both semaphores start at zero with a maximum of one, so a wait blocks until OnReceive or
        /// the watchdog releases it. A second release would throw SemaphoreFullException, which is
        /// why every release here checks CurrentCount first.
        /// </summary>
        private readonly SemaphoreSlim _btDevicePaired;
        private readonly SemaphoreSlim _btDiscoveryFinished;
        private readonly Activity _context;

        /// <summary>
        /// Filled by OnReceive and cleared at the start of each StartDiscovery. DiscoveredDevices
        /// exposes this live list, while DiscoverBluetoothDevices returns a copy of it.
        /// </summary>
        private readonly List<BluetoothDevice> _devices;

        public BluetoothBroadcastReceiver(Activity context, ILogger logger)
        {
            _btDevicePaired = new SemaphoreSlim(0, 1);
            _btDiscoveryFinished = new SemaphoreSlim(0, 1);
            Logger = logger;

            var filter = new IntentFilter();
            filter.AddAction(BluetoothDevice.ActionFound);
            filter.AddAction(BluetoothDevice.ActionBondStateChanged);
            filter.AddAction(BluetoothAdapter.ActionDiscoveryFinished);
            filter.AddAction(BluetoothAdapter.ActionDiscoveryStarted);

            _devices = new List<BluetoothDevice>();

            Application.Context.RegisterReceiver(this, filter);

            _context = context;
            // The adapter is taken from the activity's BluetoothManager service, and the as cast
            // gives null when that service is not a BluetoothManager.
            _adapter = (context.GetSystemService(Context.BluetoothService) as BluetoothManager)?.Adapter;
        }

        public IReadOnlyList<BluetoothDevice> DiscoveredDevices => _devices;

        public ILogger Logger { get; }

        public event EventHandler<BluetoothDeviceEventArgs> BluetoothBondStateChanged;
        public event EventHandler<BluetoothDeviceEventArgs> BluetoothDeviceDetected;
        public event EventHandler<EventArgs> DiscoveryFinished;
        public event EventHandler<EventArgs> DiscoveryStarted;

        /// <summary>
        /// Throws BluetoothPermissionException when permissions are refused and
        /// BluetoothDisabledException when the adapter is off, after prompting the user to turn it
        /// on. Returns an empty list when discovery could not be started; otherwise it returns a
        /// snapshot of the devices found once discovery finishes or the watchdog gives up.
        /// </summary>
        public async Task<List<BluetoothDevice>> DiscoverBluetoothDevices(CancellationToken token, TimeSpan timeout)
        {
            var permissionsGranted = await BluetoothPermissionHelper.RequestBluetoothPermissionsAsync();

            if (!permissionsGranted)
            {
                throw new BluetoothPermissionException();
            }

            if (!BluetoothPermissionHelper.RequestEnableBluetoothAsync(_context, _adapter, Logger))
            {
                throw new BluetoothDisabledException();
            }

            Logger.Debug("Initiating bluetooth discovery");

            // A count left at one by an earlier finish broadcast would let the next wait complete
            // at once. Taking it here succeeds synchronously while the count is positive, which
            // puts the semaphore back to blocking.
            if (_btDiscoveryFinished.CurrentCount != 0)
            {
                Logger.Warn("Resetting discover semaphore to block");
                _btDiscoveryFinished.WaitAsync(token).ConfigureAwait(false);
            }

            // The wait is armed before discovery starts, so a finish broadcast that arrives
            // quickly is not missed. Cancelling token makes the await below throw
            // OperationCanceledException.
            var discoveryFinished = _btDiscoveryFinished.WaitAsync(token);
            // Started without awaiting, so it runs alongside the rest of this method. With a 10 s
            // timeout it can wait up to 10 s for discovery to begin and up to 10 s more for it to
            // end.
            MonitorDiscovery(timeout);
            var bluetoothDiscoveryInitiated = await StartDiscovery();

            if (!bluetoothDiscoveryInitiated)
            {
                Logger.Warn("Failed to discover any bluetooth devices");
                return new List<BluetoothDevice>();
            }

            Logger.Debug("Started bluetooth discovery");

            await discoveryFinished.ConfigureAwait(false);

            Logger.Debug($"Discovered {_devices.Count} bluetooth devices");

            // A copy is returned because the next StartDiscovery clears _devices.
            return _devices.ToList();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                Application.Context.UnregisterReceiver(this);
                _btDevicePaired?.Dispose();
                _btDiscoveryFinished?.Dispose();
            }
        }

        /// <summary>
        /// Polls every 50 ms until discovery is running, then every 100 ms until it stops, and each
        /// phase has its own full timeout. If discovery never begins in time, it logs an error and
        /// returns without releasing anything.
        /// </summary>
        private async void MonitorDiscovery(TimeSpan timeout)
        {
            var timer = Stopwatch.StartNew();

            while (!_adapter.IsDiscovering)
            {
                if (timer.Elapsed > timeout)
                {
                    Logger.Error("Failed to start bluetooth discovery");
                    return;
                }

                await Task.Delay(50).ConfigureAwait(false);
            }

            Logger.Debug($"Waiting for discovery to complete after {timer.ElapsedMilliseconds} ms. Discovering: {_adapter.IsDiscovering}");

            timer.Restart();

            var timedOut = false;
            while (_adapter.IsDiscovering)
            {
                if (timer.Elapsed > timeout)
                {
                    Logger.Info("Bluetooth discovery timeout");
                    StopDiscovery();
                    timedOut = true;
                    break;
                }

                await Task.Delay(100).ConfigureAwait(false);
            }

            // Only a timeout forces the release, because a discovery that ends by itself is
            // expected to send its own finish broadcast. The one-second delay gives the broadcast
            // caused by StopDiscovery time to arrive and release first.
            if (_btDiscoveryFinished.CurrentCount == 0 && timedOut)
            {
                await Task.Delay(1000).ConfigureAwait(false);
                if (_btDiscoveryFinished.CurrentCount == 0)
                {
                    Logger.Warn("Forcing release of discovery task");
                    _btDiscoveryFinished.Release();
                }
            }

            Logger.Debug("Discovery watchdog exited");

        }

        /// <summary>
        /// Runs for each registered broadcast. The device extra is read for every action, but the
        /// discovery start and finish cases do not use it.
        /// </summary>
        public override void OnReceive(Context context, Intent intent)
        {
            var action = intent.Action;
            var device = (BluetoothDevice)intent.GetParcelableExtra(BluetoothDevice.ExtraDevice);

            switch (action)
            {
                case BluetoothDevice.ActionFound:
                    if (device == null)
                    {
                        Logger.Error("Found bluetooth device NULL");
                        return;
                    }

                    // The list gets no repeats, but BluetoothDeviceDetected below is still raised
                    // every time a device is reported.
                    if (!_devices.Contains(device))
                    {
                        Logger.Debug("Found " + device.Name + " " + device.Address);

                        _devices.Add(device);
                    }

                    BluetoothDeviceDetected?.Invoke(this, new BluetoothDeviceEventArgs(this, device, device.BondState == Bond.Bonded));

                    break;
                case BluetoothAdapter.ActionDiscoveryFinished:
                    Logger.Info("Finished bluetooth discovery");

                    // A finish broadcast with no waiter leaves the count at one, and
                    // DiscoverBluetoothDevices takes that count back before its next wait.
                    if (_btDiscoveryFinished.CurrentCount == 0)
                    {
                        _btDiscoveryFinished.Release();
                    }
                    else
                    {
                        Logger.Warn("Discovery semaphore was already released");
                    }

                    DiscoveryFinished?.Invoke(this, EventArgs.Empty);

                    break;
                case BluetoothAdapter.ActionDiscoveryStarted:
                    Logger.Debug("Bluetooth discovery started");
                    DiscoveryStarted?.Invoke(this, EventArgs.Empty);
                    break;
                case BluetoothDevice.ActionBondStateChanged:
                    if (device == null)
                    {
                        Logger.Error("Found bluetooth device NULL");
                        return;
                    }

                    Logger.Debug($"{device.Name} bond state changed: {device.BondState}");

                    // Any settled state, bonded or not, ends a pairing wait. PairDevice then tells
                    // success from failure by reading BondState again.
                    if (device.BondState != Bond.Bonding)
                    {
                        if (_btDevicePaired.CurrentCount == 0)
                        {
                            _btDevicePaired.Release();
                        }
                        else
                        {
                            Logger.Warn("Bond semaphore already released");
                        }
                    }

                    BluetoothBondStateChanged?.Invoke(this, new BluetoothDeviceEventArgs(this, device, device.BondState == Bond.Bonded));

                    break;
            }
        }

        /// <summary>
        /// Attempts to pair the device
        /// </summary>
        /// <param name="device">Device to pair</param>
        /// <param name="token">Token that cancels waiting for the bond state change</param>
        /// <returns>If pair was successful and the bond state is bonded</returns>
        public async Task<bool> PairDevice(BluetoothDevice device, CancellationToken token)
        {
            if (device.BondState == Bond.Bonded)
            {
                return true;
            }

            using var pairCts = CancellationTokenSource.CreateLinkedTokenSource(token);
            // The wait is armed before CreateBond so a fast bond broadcast is not missed. A bond
            // change for any device releases it, not only a change for this device.
            var pairComplete = _btDevicePaired.WaitAsync(pairCts.Token);

            // A device that is already bonding gets no new CreateBond call; the method just waits
            // for that bonding to settle.
            if (device.BondState != Bond.Bonding)
            {
                Logger.Debug("Invoking pair request for " + device.Name);

                if (! device.CreateBond())
                {
                    // Cancelling the linked source ends the pending wait so it stops holding a
                    // claim on the semaphore, and the caller's token is left untouched.
                    pairCts.Cancel();
                    return false;
                }
            }

            await pairComplete.ConfigureAwait(false);

            return device.BondState == Bond.Bonded;
        }

        public async Task<List<BluetoothDevice>> PairedDevices()
        {
            var permissionsGranted = await BluetoothPermissionHelper.RequestBluetoothPermissionsAsync();
            if (!permissionsGranted)
            {
                Logger.Info("Bluetooth permissions have not been granted");
                return new List<BluetoothDevice>();
            }

            // When BondedDevices is null this returns null, unlike the empty list returned when
            // permissions are refused.
            return _adapter.BondedDevices?.ToList();
        }

        /// <summary>
        /// Returns false instead of throwing when permissions or an enabled adapter are missing. A
        /// discovery that is already running is cancelled first, and the list is cleared so
        /// DiscoveredDevices holds only the results of the new run.
        /// </summary>
        public async Task<bool> StartDiscovery()
        {
            var permissionsGranted = await BluetoothPermissionHelper.RequestBluetoothPermissionsAsync();
            if (!permissionsGranted)
            {
                Logger.Info("Bluetooth permissions have not been granted");
                return false;
            }

            if (!BluetoothPermissionHelper.RequestEnableBluetoothAsync(_context, _adapter, Logger))
            {
                Logger.Info("Bluetooth is not enabled");
                return false;
            }

            if (_adapter.IsDiscovering)
            {
                StopDiscovery();
            }

            _devices.Clear();

            Logger.Debug("Starting bluetooth discovery");
            return _adapter.StartDiscovery();
        }

        public bool StopDiscovery()
        {
            return _adapter.CancelDiscovery();
        }
    }
}
