using System;

namespace GARRINIX.Positioning
{
    /// <summary>
    /// Provides event data for the GnssPositionChanged event.
    /// </summary>
    public class GnssPositionReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GnssPositionReceivedEventArgs" /> class.
        /// </summary>
        /// <param name="position">The currentPosition.</param>
        public GnssPositionReceivedEventArgs(GnssPosition position)
        {
            // Stored as given. The tracker ignores events whose position is null.
            Position = position;
        }

        /// <summary>
        /// Gets the current position.
        /// </summary>
        public GnssPosition Position { get; private set; }
    }
}
