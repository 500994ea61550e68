/*
 * Supplies ISerialPort instances backed by Bluetooth: every call returns a new
 * AndroidBluetoothPort with the service provider resolved from App.IoC, and allowVirtualization
 * has no effect.
 */
using Geode.Core;
using SELVEREN.Common.IO.Ports;
using SELVEREN.Common.Logging;

namespace Geode.Droid.GeodeService
{
	public class SmartSerialPortProvider : ISmartSerialPortProvider
	{
		private readonly ILogger _logger;

		public SmartSerialPortProvider(ILogger logger)
		{
			_logger = logger;
		}

		public void Dispose() { }

		public ISerialPort GetPort(string portName, bool allowVirtualization = true)
		{
			return new AndroidBluetoothPort(portName, _logger, App.IoC.Get<IGeodeServiceProvider>());
		}
	}
}
