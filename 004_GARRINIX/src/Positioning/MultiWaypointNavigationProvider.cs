using System;
using System.Collections.Generic;
using GARRINIX.Geometry;

namespace GARRINIX.Positioning
{
    /// <summary>
    /// Provides multi-waypoint navigation services.
    /// </summary>
    public sealed class MultiWaypointNavigationProvider : INavigationProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MultiWaypointNavigationProvider" /> class.
        /// </summary>
        /// <param name="waypoints">The waypoints.</param>
        public MultiWaypointNavigationProvider(params Point3D[] waypoints)
        {
            // The array is kept, not copied. An empty array throws on the first index, and
            // TotalWaypoints is captured only once.
            _waypoints = waypoints;
            _currentIndex = 0;
            CurrentWaypoint = _waypoints[_currentIndex];
            TotalWaypoints = waypoints.Length;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiWaypointNavigationProvider" /> class.
        /// </summary>
        /// <param name="waypoints">The waypoints.</param>
        public MultiWaypointNavigationProvider(IList<Point3D> waypoints)
        {
            // The list is kept, not copied, so MoveToNextWaypoint sees later changes to it. An
            // empty list throws on the first index.
            _waypoints = waypoints;
            _currentIndex = 0;
            CurrentWaypoint = _waypoints[_currentIndex];
            TotalWaypoints = waypoints.Count;
        }

        /// <summary>
        /// Gets the current waypoint.
        /// </summary>
        public Point3D CurrentWaypoint { get; private set; }

        /// <summary>
        /// One-based, so the first waypoint is number 1.
        /// </summary>
        public int CurrentWaypointNumber
        {
            get
            {
                return _currentIndex + 1;
            }
        }

        /// <summary>
        /// Gets the number of total waypoints available in the navigation provider.
        /// </summary>
        public int TotalWaypoints { get; private set; }

        public void Dispose()
        {
        }

        /// <summary>
        /// At the last waypoint, returns false and keeps it current; it never wraps to the first.
        /// </summary>
        public bool MoveToNextWaypoint()
        {
            if (_currentIndex + 1 < _waypoints.Count)
            {
                CurrentWaypoint = _waypoints[++_currentIndex];
                return true;
            }

            return false;
        }

        private readonly IList<Point3D> _waypoints;
        private int _currentIndex;
    }
}
