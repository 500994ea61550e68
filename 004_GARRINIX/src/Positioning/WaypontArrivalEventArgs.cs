using GARRINIX.Geometry;

namespace GARRINIX.Positioning
{
    /// <summary>
    /// Provides event data for the WaypointArrived event.
    /// </summary>
    public class WaypontArrivalEventArgs : System.EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WaypontArrivalEventArgs" /> class.
        /// </summary>
        /// <param name="wayPoint">The wayPoint.</param>
        /// <param name="nextWayPoint">The next wayPoint.</param>
        /// <param name="totalWaypoints">The total wayPoint count.</param>
        /// <param name="nextWaypointNumber">The next wayPoint number.</param>
        public WaypontArrivalEventArgs(Point3D wayPoint, Point3D nextWayPoint, int totalWaypoints, int nextWaypointNumber)
        {
            // Stored as passed, with no check that nextWaypointNumber lies within totalWaypoints.
            // The navigation providers shown number waypoints from 1.
            WayPoint = wayPoint;
            NextWayPoint = nextWayPoint;
            TotalWaypoints = totalWaypoints;
            NextWaypointNumber = nextWaypointNumber;
        }

        /// <summary>
        /// The next waypoint, if any.
        /// </summary>
        /// <value>The next wayPoint.</value>
        public Point3D NextWayPoint { get; private set; }

        /// <summary>
        /// The next wayPoint number.
        /// </summary>
        /// <value>The next wayPoint number.</value>
        public int NextWaypointNumber { get; private set; }

        /// <summary>
        /// The total wayPoint count.
        /// </summary>
        /// <value>The total wayPoint count.</value>
        public int TotalWaypoints { get; private set; }

        /// <summary>
        /// The wayPoint that has been reached.
        /// </summary>
        /// <value>The wayPoint.</value>
        public Point3D WayPoint { get; private set; }
    }
}
