/*
 * Manages one outgoing Bluetooth RFCOMM connection at a time and exposes it through
 * IBluetoothDataProvider. Connect checks permissions and the adapter, then tears down any earlier
 * socket and reader thread. It creates and connects a socket for the device's service record, then
 * starts a BTConnectionThread whose data events are forwarded as this class's DataAvailable. Every
 * state change goes through the State setter, so a lost link shows as Failed and Disconnect shows
 * as None.
 */
using System;
using System.Threading.Tasks;
using Android.Bluetooth;
using Android.OS;
using SELVEREN.Common.Logging;
using Android.App;

namespace SELVEREN.Common.Android
{
    public class BluetoothDataProvider : IBluetoothDataProvider
    {
        private readonly Activity _activity;

        private BTConnectionThread _connectionThread;

        private BluetoothSocket _socket;

        private BluetoothState _state;

        public BluetoothDataProvider(BluetoothAdapter bluetoothAdapter, Activity activity, ILogger logger)
        {
            _activity = activity;
            Logger = logger;

            BtAdapter = bluetoothAdapter;
        }

        private BluetoothAdapter BtAdapter { get; }

        public ILogger Logger { get; }

        public event EventHandler<DataAvailableArgs> DataAvailable;
        public event EventHandler<BluetoothStateChangeEventArgs> StateChanged;

        /// <summary>
        /// StateChanged is raised only when the value actually changes, so setting Connecting twice
        /// raises it once. Handlers run on whichever thread sets the value, which for a lost
        /// connection is the reader thread.
        /// </summary>
        public BluetoothState State
        {
            get => _state;
            set
            {
                if (value != _state)
                {
                    _state = value;
                    StateChanged?.Invoke(this, new BluetoothStateChangeEventArgs(value));
                }
            }
        }

        /// <summary>
        /// Throws BluetoothPermissionException or BluetoothDisabledException before touching any
        /// existing connection, and connects with the secure socket variant.
        /// </summary>
        public async Task Connect(string address)
        {
            var permissionsGranted = await BluetoothPermissionHelper.RequestBluetoothPermissionsAsync();

            if (!permissionsGranted)
            {
                throw new BluetoothPermissionException();
            }

            if (!BluetoothPermissionHelper.RequestEnableBluetoothAsync(_activity, BtAdapter, Logger))
            {
                throw new BluetoothDisabledException();
            }

            var device = BtAdapter.GetRemoteDevice(address);

            await Connect(device, true).ConfigureAwait(false);
        }

        public async Task Connect(BluetoothDevice device, bool secure)
        {
            Logger.Debug($"Connecting to bluetooth device {device.Name ?? device.Address}. Current state: {State}");

            // Cancel any thread attempting to make a connection
            if (_connectionThread != null)
            {
                Logger.Warn("Connection thread existed previously");
                _connectionThread.Cancel();
                _connectionThread.Dispose();
                _connectionThread = null;
            }

            // Dispose any socket left from a previous connection
            if (_socket != null)
            {
                Logger.Warn("Bluetooth socket existed previously");
                // The old socket is disposed and the field is reassigned just below. If
                // CreateSocket fails, _socket is left null.
                _socket.Dispose();
            }

            // Connecting is set before the socket exists, so a failed creation goes from
            // Connecting to Failed and listeners see both changes.
            State = BluetoothState.Connecting;


            _socket = CreateSocket(device, secure);

            if (_socket == null)
            {
                OnConnectionFailed();
                return;
            }

            await StartConnection(_socket);
        }

        private BluetoothSocket CreateSocket(BluetoothDevice device, bool secure)
        {
            BluetoothSocket socket = null;

            // Get a BluetoothSocket for a connection with the given BluetoothDevice
            try
            {
                socket = secure ? device.CreateRfcommSocketToServiceRecord(BluetoothConstants.SerialPortUUID) :
                    device.CreateInsecureRfcommSocketToServiceRecord(BluetoothConstants.SerialPortUUID);
            }
            catch (Java.IO.IOException e)
            {
                Logger.Error("create socket failed", e);
            }

            return socket;
        }

        public void Disconnect()
        {
            Stop();
        }

        /// <summary>
        /// Indicate that the connection attempt failed.
        /// </summary>
        private void OnConnectionFailed()
        {
            State = BluetoothState.Failed;
        }

        /// <summary>
        /// Event that indicates that the connection was lost.
        /// </summary>
        private void OnConnectionLost(object sender, EventArgs e)
        {
            
            State = BluetoothState.Failed;
        }

        private async Task StartConnection(BluetoothSocket socket)
        {
            // Nothing here catches errors from ConnectAsync. They reach the caller of Connect, and
            // State stays at Connecting.
            await _socket.ConnectAsync();

            // The reader thread is created only after connecting, because BTConnectionThread takes
            // the socket's streams in its constructor.
            _connectionThread = new BTConnectionThread(socket, Logger);

            _connectionThread.ConnectionLost += OnConnectionLost;
            // Events are re-raised with this provider as the sender, so subscribers never see the
            // thread object.
            _connectionThread.DataAvailable += (s, e) => { DataAvailable?.Invoke(this, e); };
            _connectionThread.Start();

            // Connected is set after the thread starts, so the first data events can arrive before
            // this state change.
            State = BluetoothState.Connected;
        }

        /// <summary>
        /// If disposing the thread or closing the socket throws, State becomes Failed and the
        /// exception is rethrown; otherwise State ends at None. _socket stays assigned after
        /// closing, and the next Connect disposes it.
        /// </summary>
        private void Stop()
        {
            try
            {
                if (_connectionThread != null)
                {
                    Logger.Info("Disconnecting from bluetooth data provider");
                    // Closing the socket below ends the read with an IOException; that is this
                    // disconnect, not a lost link.
                    _connectionThread.ConnectionLost -= OnConnectionLost;
                    _connectionThread.Cancel();
                    _connectionThread.Dispose();
                    _connectionThread = null;
                }

                _socket?.Close();
            }
            catch
            {
                State = BluetoothState.Failed;
                throw;
            }

            State = BluetoothState.None;
        }

        public void Write(byte[] data)
        {
            // Does nothing when there is no reader thread, and write errors are logged inside the
            // thread, not reported here.
            _connectionThread?.Write(data);
        }
    }
}
