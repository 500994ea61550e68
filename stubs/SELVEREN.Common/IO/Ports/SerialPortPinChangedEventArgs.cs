// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
using System;

namespace SELVEREN.Common.IO.Ports
{
    /// <summary>
    /// Tells which control pin of a serial port changed.
    /// </summary>
    public class SerialPortPinChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments for one pin change.
        /// </summary>
        /// <param name="eventType">The pin that changed.</param>
        /// <param name="cdHolding">The carrier detect state after the change, when known.</param>
        public SerialPortPinChangedEventArgs(SerialPinChange eventType, bool? cdHolding = null)
        {
            EventType = eventType;
            CdHolding = cdHolding;
        }

        /// <summary>
        /// Gets the pin that changed.
        /// </summary>
        public SerialPinChange EventType { get; }

        /// <summary>
        /// Gets the carrier detect state after the change, or null when the event does not carry it.
        /// </summary>
        public bool? CdHolding { get; }
    }
}
