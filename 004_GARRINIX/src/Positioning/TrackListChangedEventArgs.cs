using System;

namespace GARRINIX.Positioning
{
    /// <summary>
    /// Provides event data for the track being changed in the <see cref="GnssPositionTracker"/>. 
    /// </summary>
    public class TrackListChangedEventArgs : EventArgs
    {
        private readonly GnssPosition _added;

        /// <summary>
        /// Initializes a new instance of the <see cref="TrackListChangedEventArgs" /> class.
        /// </summary>
        /// <param name="added">The position added to the track.</param>
        public TrackListChangedEventArgs(GnssPosition added)
        {
            // Holds the position the tracker accepted. Stop can also raise this for the last
            // received fix, which never enters the track queue.
            _added = added;
        }

        /// <summary>
        /// Gets the position added to the track.
        /// </summary>
        /// <value>The position that was added to the track.</value>
        public GnssPosition Added
        {
            get { return _added; }
        }
    }
}
