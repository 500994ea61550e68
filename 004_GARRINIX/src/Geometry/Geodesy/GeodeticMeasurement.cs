namespace GARRINIX.Geometry.Geodesy
{
    /// <summary>
    /// The result of an inverse geodetic calculation between two positions.
    /// </summary>
    public class GeodeticMeasurement
    {
        /// <summary>
        /// Creates a measurement from its point to point distance in meters.
        /// </summary>
        public GeodeticMeasurement(double pointToPointDistance)
        {
            PointToPointDistance = pointToPointDistance;
        }

        /// <summary>
        /// Distance in meters between the two positions, their elevation difference included.
        /// </summary>
        public double PointToPointDistance { get; }
    }
}
