using System;
using GARRINIX.Geometry;

namespace GARRINIX.Positioning
{
    /// <summary>
    /// Supplies the waypoints to navigate to, one at a time.
    /// </summary>
    public interface INavigationProvider : IDisposable
    {
        /// <summary>
        /// Gets the current waypoint.
        /// </summary>
        Point3D CurrentWaypoint { get; }

        /// <summary>
        /// Gets the number of the current waypoint, starting at 1.
        /// </summary>
        int CurrentWaypointNumber { get; }

        /// <summary>
        /// Gets the number of total waypoints available in the navigation provider.
        /// </summary>
        int TotalWaypoints { get; }

        /// <summary>
        /// Moves to the next waypoint; returns false when there is none.
        /// </summary>
        bool MoveToNextWaypoint();
    }
}
