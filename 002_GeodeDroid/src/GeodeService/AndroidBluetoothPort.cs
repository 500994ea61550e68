/*
 * Presents a Bluetooth link as an ISerialPort. Enable gets a data provider from the Geode service
 * provider, subscribes to its data and state events and connects to the device named by PortName.
 * Incoming bytes go straight to the callback passed to Enable, and writes go to the provider.
 * State events then keep the open flag current and raise PortChanged, while Disable and Dispose
 * unsubscribe, disconnect and stop the service.
 */
using System;
using SELVEREN.Common.Android;
using SELVEREN.Common.IO.Ports;
using SELVEREN.Common.Logging;

namespace Geode.Droid.GeodeService
{
	public class AndroidBluetoothPort : ISerialPort
	{
		private readonly ILogger _logger;
		private readonly IGeodeServiceProvider _serviceProvider;
		private IBluetoothDataProvider _bluetoothDataProvider;
		private Action<byte[]> _dataCallback;
		private bool _portOpen;
		public event EventHandler<SerialPortErrorReceivedEventArgs> ErrorReceived;
		public event EventHandler<SerialPortPinChangedEventArgs> PinChanged;
		public event EventHandler<SerialPortChangedEventArgs> PortChanged;

		public AndroidBluetoothPort(string device, ILogger logger, IGeodeServiceProvider serviceProvider)
		{
			_logger = logger;
			PortName = device;
			_serviceProvider = serviceProvider;
		}

		public string PortName { get; set; }

		/// <summary>
		/// Serial line settings mean nothing here: BaudRate ignores writes and reads back a fixed
		/// -1, and BreakState and CDHolding always report false.
		/// </summary>
		public int BaudRate {
			get
			{
				return -1;
			}
			set
			{
			}
		}

		public bool BreakState {
			get
			{
				return false;
			}
		}

		public bool CDHolding {
			get
			{
				return false;
			}
		}

		public bool IsOpen {
			get
			{
				return _portOpen;
			}
			private set
			{
				// Assigning the current value is a no-op.
				if (_portOpen == value)
				{
					return;
				}

				_portOpen = value;
			}
		}

		/// <summary>
		/// Handlers are removed before disconnecting, so the disconnect's own state change is not
		/// reported through PortChanged. With no provider, as when Dispose runs before Enable, the
		/// call only clears the open flag.
		/// </summary>
		public void Disable()
		{
			if (_bluetoothDataProvider != null)
			{
				_bluetoothDataProvider.DataAvailable -= OnDataAvailable;
				_bluetoothDataProvider.StateChanged -= BluetoothStateChanged;

				if (_bluetoothDataProvider.State == BluetoothState.Connected)
				{
					_bluetoothDataProvider.Disconnect();
				}

				_bluetoothDataProvider = null;
				_serviceProvider.StopService();
			}

			IsOpen = false;
		}

		/// <summary>
		/// Waits up to 5 s for the service to bind and up to 10 s for the connection. A timed-out
		/// wait throws a TimeoutException. Failures get a readable message attached and are
		/// rethrown.
		/// </summary>
		public void Enable(Action<byte[]> callback)
		{
			try
			{
				_bluetoothDataProvider = _serviceProvider.GetDataProvider(TimeSpan.FromMilliseconds(5000));
				// The callback and both handlers are in place before Connect, so data or state
				// changes that arrive while connecting are not missed.
				_dataCallback = callback;
				_bluetoothDataProvider.DataAvailable += OnDataAvailable;
				_bluetoothDataProvider.StateChanged += BluetoothStateChanged;
				if (!_bluetoothDataProvider.Connect(PortName).Wait(10000))
				{
					throw new TimeoutException();
				}
				IsOpen = true;
				PortChanged?.Invoke(this, new SerialPortChangedEventArgs(this, SerialPortChangedEventType.Connected));
			}
			catch (Exception exception)
			{
				Utilities.BluetoothExceptionHandler.SetHumanReadableMessage(exception);
				throw;
			}
		}

		private void OnDataAvailable(object sender, DataAvailableArgs e)
		{
			// Runs on whatever thread the provider raises DataAvailable on, and passes the bytes
			// on as received, with no buffering.
			_dataCallback?.Invoke(e.Data);
		}

		public void Write(byte[] data)
		{
			_bluetoothDataProvider.Write(data);
		}

		public void Write(string text)
		{
			Write(System.Text.Encoding.UTF8.GetBytes(text));
		}

		public void WriteLine(string data)
		{
			// The newline comes from Environment.NewLine, which on Android is a single line feed,
			// and the whole text is sent as UTF-8.
			Write(System.Text.Encoding.UTF8.GetBytes(data + Environment.NewLine));
		}

		/// <summary>
		/// Sets the field directly rather than IsOpen, whose setter is private-only. A link that ends
		/// reports SerialPortClosed, and only Failed sets the extra flag.
		/// </summary>
		private void BluetoothStateChanged(object sender, BluetoothStateChangeEventArgs e)
		{
			// Any other state value leaves the open flag unchanged and raises nothing.
			switch (e.State)
			{
				case BluetoothState.Connected:
					_portOpen = true;
					PortChanged?.Invoke(this, new SerialPortChangedEventArgs(this, SerialPortChangedEventType.Connected));
					break;
				case BluetoothState.None:
					_portOpen = false;
					PortChanged?.Invoke(this, new SerialPortChangedEventArgs(this, SerialPortChangedEventType.SerialPortClosed));
					break;
				case BluetoothState.Failed:
					_portOpen = false;
					PortChanged?.Invoke(this, new SerialPortChangedEventArgs(this, SerialPortChangedEventType.SerialPortClosed, true));
					break;
				default:
					break;
			}
		}

		public void Dispose()
		{
			Disable();
		}
	}
}
