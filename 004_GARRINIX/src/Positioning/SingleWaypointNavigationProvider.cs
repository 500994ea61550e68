using GARRINIX.Geometry;

namespace GARRINIX.Positioning
{
    /// <summary>
    /// Provides single waypoint navigation services.
    /// </summary>
    /// <seealso cref="GARRINIX.Positioning.INavigationProvider" />
    public sealed class SingleWaypointNavigationProvider : INavigationProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SingleWaypointNavigationProvider" /> class.
        /// </summary>
        /// <param name="waypoint">The waypoint.</param>
        public SingleWaypointNavigationProvider(Point3D waypoint)
        {
            // There is always exactly one waypoint, numbered 1.
            CurrentWaypoint = waypoint;
            CurrentWaypointNumber = 1;
            TotalWaypoints = 1;
        }

        /// <summary>
        /// Gets the current waypoint.
        /// </summary>
        public Point3D CurrentWaypoint { get; private set; }
        public int CurrentWaypointNumber { get; private set; }

        /// <summary>
        /// Gets the number of total waypoints available in the navigation provider.
        /// </summary>
        public int TotalWaypoints { get; private set; }

        /// <summary>
        /// Never advances, so reaching the waypoint leaves nothing further to navigate to.
        /// </summary>
        public bool MoveToNextWaypoint()
        {
            return false;
        }

        public void Dispose()
        {
        }
    }
}
