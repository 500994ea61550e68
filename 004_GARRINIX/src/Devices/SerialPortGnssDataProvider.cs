/*
 * Wraps an ISerialPort as a GNSS data source. The constructor hooks the port's error, pin and
 * port-change events. Enable hands the port a callback that forwards each received byte array as a
 * DataReceived event, and Disable closes the link. A carrier-detect drop on the port counts as a
 * timing pulse and is raised as PulseReceived, unless it comes under 900 ms after the previous
 * drop. Enabled state is read straight from the port's IsOpen, and Enable, Disable and Dispose
 * each report it through IsEnabledChanged.
 */
using System;
using SELVEREN.Common.IO.Ports;

namespace GARRINIX.Devices
{
    public class SerialPortGnssDataProvider : IDisposable, ISerialGnssDataProvider
    {
        private readonly ISerialPort _serialPort;
        private readonly bool _isBlueTooth;

        /// <summary>
        /// UTC time of the latest carrier-detect drop, whether early or accepted; it starts at
        /// DateTime.MinValue, so the first drop always passes the 900 ms check.
        /// </summary>
        private DateTime _lastPulse;

        public SerialPortGnssDataProvider(ISerialPort port, bool isBlueTooth)
        {
            _serialPort = port;
            _isBlueTooth = isBlueTooth;
            _serialPort.ErrorReceived += WhenErrorIsReceived;
            _serialPort.PinChanged += WhenPinChanges;
            _serialPort.PortChanged += WhenPortChanges;

            // Copies the static flag only once; later changes to IsPulseEnabled still take effect
            // because the pin handler checks both flags.
            PulseEnabled = IsPulseEnabled;
        }

        /// <summary>
        /// Asks the provider for a port, passing false, and chains to the main constructor so the
        /// same event wiring applies.
        /// </summary>
        public SerialPortGnssDataProvider(ISerialPortProvider portProvider, bool isBluetooth) : this(portProvider.GetPort(false), isBluetooth)
        {
        }

        /// <summary>
        /// Process-wide switch: when true, pulses are raised for every instance whatever its own
        /// PulseEnabled says.
        /// </summary>
        public static bool IsPulseEnabled { get; set; }

        public ISerialPort SerialPort => _serialPort;

        public bool PulseEnabled { get; set; }

        private void WhenPinChanges(object sender, SerialPortPinChangedEventArgs e)
        {
            // Pulse handling is off only when both the instance flag and the static switch are
            // false.
            if (!PulseEnabled && !IsPulseEnabled)
            {
                return;
            }

            if (e.EventType == SerialPinChange.CDChanged)
            {
                // Prefers the holding state carried by the event and falls back to reading the
                // port's current CD line.
                var cdHolding = e.CdHolding ?? _serialPort.CDHolding;
                // Only the falling edge, when CD is no longer held, counts as a pulse; rising
                // edges are ignored.
                if (!cdHolding)
                {
                    // Example: a drop 400 ms after the last one is reported as an error instead of
                    // a pulse; a drop 1000 ms later is raised as a pulse.
                    if ((DateTime.UtcNow - _lastPulse).TotalMilliseconds < 900)
                    {
                        RaiseError(new GnssDeviceErrorEventArgs(new System.IO.InvalidDataException("Pulse came too early to be considered a PPS signal"), false));

                        // The early drop still resets the timer. So with a pulse accepted at 0 ms
                        // and a spurious drop at 500 ms, the next drop at 1000 ms is only 500 ms
                        // after the spurious one and is also rejected.
                        _lastPulse = DateTime.UtcNow;
                        return; //too soon, its not a PPS signal
                    }
                    _lastPulse = DateTime.UtcNow;
                    RaisePulseReceived();
                }
            }
        }

        private void WhenPortChanges(object sender, SerialPortChangedEventArgs args)
        {
            RaiseSerialPortChangedEvent(args);
        }

        public string PortName
        {
            get => _serialPort.PortName;
            set => _serialPort.PortName = value;
        }

        public int BaudRate
        {
            get => _serialPort.BaudRate;
            set => _serialPort.BaudRate = value;
        }

        public event EventHandler<GnssDataReceivedEventArgs> DataReceived;
        public event EventHandler PulseReceived;

        public event EventHandler<GnssDeviceErrorEventArgs> Error;

        public event EventHandler<bool> IsEnabledChanged;

        public event EventHandler<SerialPortChangedEventArgs> SerialPortChanged;

        public void Disable()
        {
            // Raises the port's IsOpen read after closing, so listeners get the state the port
            // reports, not an assumed false.
            _serialPort.Disable();
            RaiseIsEnabledChanged(IsEnabled);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Enable()
        {
            // The port calls WhenDataReceived with each chunk of bytes read; no DataReceived
            // events flow before this call.
            _serialPort.Enable(WhenDataReceived);
            RaiseIsEnabledChanged(IsEnabled);
        }

        public bool IsEnabled => _serialPort.IsOpen;

        public bool IsBlueTooth => _isBlueTooth;

        public void SendCommand(string text)
        {
            _serialPort.Write(text);
        }

        public void SendCommand(byte[] data)
        {
            _serialPort.Write(data);
        }

        private void WhenDataReceived(byte[] data)
        {
            // Forwards the raw bytes unparsed, with the second argument left null.
            RaiseDataReceived(new GnssDataReceivedEventArgs(data, null));
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disable runs first, so the port is closed and IsEnabledChanged raised before the
                // handlers are removed and the port disposed.
                Disable();
                if (_serialPort != null)
                {
                    _serialPort.PinChanged -= WhenPinChanges;
                    _serialPort.ErrorReceived -= WhenErrorIsReceived;

                    _serialPort.Dispose();
                }

                // A second IsEnabledChanged follows disposal, carrying IsOpen as the port reports
                // it at that point.
                RaiseIsEnabledChanged(IsEnabled);
            }
        }

        private void RaiseDataReceived(GnssDataReceivedEventArgs args)
        {
            DataReceived?.Invoke(this, args);
        }

        private void RaiseError(GnssDeviceErrorEventArgs args)
        {
            Error?.Invoke(this, args);
        }

        private void RaiseSerialPortChangedEvent(SerialPortChangedEventArgs args)
        {
            SerialPortChanged?.Invoke(this, args);
        }

        private void WhenErrorIsReceived(object sender, SerialPortErrorReceivedEventArgs e)
        {
            // Port errors become device errors flagged false, the same flag used for early pulses;
            // the message carries the error type and the port name.
            RaiseError(new GnssDeviceErrorEventArgs(new Exception($"GNSS serial error: {e.EventType} {_serialPort.PortName}"), false));
        }

        protected virtual void RaisePulseReceived()
        {
            PulseReceived?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void RaiseIsEnabledChanged(bool e)
        {
            IsEnabledChanged?.Invoke(this, e);
        }

        public override string ToString()
        {
            return $"PortName: {PortName}, BaudRate: {BaudRate}";
        }
    }
}
