using System;

namespace GARRINIX.Positioning
{
    /// <summary>
    /// Provides event data for the GnssSatelliteInfoReceived event.
    /// </summary>
    public class GnssSatelliteInfoReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GnssSatelliteInfoReceivedEventArgs" /> class.
        /// </summary>
        /// <param name="gnssSatelliteInfo">The satellite information.</param>
        public GnssSatelliteInfoReceivedEventArgs(GnssSatelliteInfo gnssSatelliteInfo)
        {
            // Fixed at construction and shared as given, so handlers see the same satellite list
            // instance.
            GnssSatelliteInfo = gnssSatelliteInfo;
        }

        /// <summary>
        /// Gets the satellite information.
        /// </summary>
        public GnssSatelliteInfo GnssSatelliteInfo { get; private set; }
    }
}
