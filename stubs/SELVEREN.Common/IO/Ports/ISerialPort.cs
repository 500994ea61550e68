// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
using System;

namespace SELVEREN.Common.IO.Ports
{
    /// <summary>
    /// A serial link to a device. Received bytes reach the callback given to Enable; changes of
    /// the port, its pins and its errors are raised as events.
    /// </summary>
    public interface ISerialPort : IDisposable
    {
        /// <summary>
        /// Raised when the port reports an error.
        /// </summary>
        event EventHandler<SerialPortErrorReceivedEventArgs> ErrorReceived;

        /// <summary>
        /// Raised when a control pin of the port changes.
        /// </summary>
        event EventHandler<SerialPortPinChangedEventArgs> PinChanged;

        /// <summary>
        /// Raised when the port connects or closes.
        /// </summary>
        event EventHandler<SerialPortChangedEventArgs> PortChanged;

        /// <summary>
        /// Gets or sets the name of the port.
        /// </summary>
        string PortName { get; set; }

        /// <summary>
        /// Gets or sets the baud rate.
        /// </summary>
        int BaudRate { get; set; }

        /// <summary>
        /// Gets whether a break is being signalled.
        /// </summary>
        bool BreakState { get; }

        /// <summary>
        /// Gets whether the carrier detect line is high.
        /// </summary>
        bool CDHolding { get; }

        /// <summary>
        /// Gets whether the port is open.
        /// </summary>
        bool IsOpen { get; }

        /// <summary>
        /// Opens the port; received bytes are passed to the callback.
        /// </summary>
        /// <param name="dataReceived">Called with each block of received bytes.</param>
        void Enable(Action<byte[]> dataReceived);

        /// <summary>
        /// Closes the port.
        /// </summary>
        void Disable();

        /// <summary>
        /// Writes the bytes to the port.
        /// </summary>
        void Write(byte[] data);

        /// <summary>
        /// Writes the text to the port.
        /// </summary>
        void Write(string text);
    }
}
