using GARRINIX.Units;

namespace GARRINIX.Positioning
{
    /// <summary>
    /// Encapsulates information regarding a current navigation.
    /// </summary>
    public class NavigationInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationInfo" /> class.
        /// </summary>
        /// <param name="lastKnownCourse">The last known course.</param>
        /// <param name="lastKnownRelativeBearing">The last known relative bearing.</param>
        /// <param name="lastKnownDistanceToWaypoint">The last known distance to waypoint.</param>
        public NavigationInfo(double? lastKnownCourse, double? lastKnownRelativeBearing, GeoDistance? lastKnownDistanceToWaypoint)
        {
            // Only the three LastKnown values are set here. The relative bearing argument is
            // stored as LastKnownBearingToWaypoint.
            LastKnownCourse = lastKnownCourse;
            LastKnownBearingToWaypoint = lastKnownRelativeBearing;
            LastKnownDistanceToWaypoint = lastKnownDistanceToWaypoint;
        }

        /// <summary>
        /// Not created here, so both averages stay null until they are assigned.
        /// </summary>
        public AngularMovingAverage BearingToWaypointAverage { get; set; }

        public AngularMovingAverage CourseOverGroundAverage { get; set; }

        public GnssPosition CurrentPosition { get; set; }

        public bool InWaypointThreshold { get; set; }

        public double? LastCalculatedBearingToWaypoint { get; set; }

        public double? LastCalculatedCourse { get; set; }

        public double? LastKnownBearingToWaypoint { get; private set; }

        public double? LastKnownCourse { get; private set; }

        public GeoDistance? LastKnownDistanceToWaypoint { get; private set; }

        public GnssPosition PreviousPosition { get; set; }
    }
}
