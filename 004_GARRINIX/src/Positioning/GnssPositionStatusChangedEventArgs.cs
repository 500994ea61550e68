using System;

namespace GARRINIX.Positioning
{
    /// <summary>
    /// Provides event data for when the status changes for the current GNSS position, such as when a valid fix is received or lost.
    /// </summary>
    public class GnssPositionStatusChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GnssPositionStatusChangedEventArgs" /> class.
        /// </summary>
        /// <param name="positionStatus">The positional status.</param>
        public GnssPositionStatusChangedEventArgs(GnssPositionStatus positionStatus)
        {
            // Fixed at construction. Handlers added through the tracker's StatusChanged receive
            // these arguments straight from the device's event.
            Status = positionStatus;
        }

        /// <summary>
        /// Gets the status of the GNSS position.
        /// </summary>
        public GnssPositionStatus Status { get; private set; }
    }
}
