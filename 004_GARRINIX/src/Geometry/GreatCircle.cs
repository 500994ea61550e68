/*
 * Geodesy helpers for points whose X is longitude and Y is latitude in degrees. Bearings,
 * destinations and distances use a sphere of radius EarthRadius, while the Geodesic and 3D
 * variants pass the work to GeodeticCalculator on the WGS84 ellipsoid through the
 * ToGlobalCoordinates and ToGlobalPosition extensions. GetCrossTrackError builds on GetDistance
 * and GetBearing, GetClosestPoint scans with GetDistance, and NormalizeAngle backs the angle
 * helpers. FindIntersection instead treats coordinates as flat X/Y values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARRINIX.Geometry.Geodesy;
using GARRINIX.Positioning;
using GARRINIX.Units;

namespace GARRINIX.Geometry
{
    public static class GreatCircle
    {
        /// <summary>
        /// Sphere radius in meters used by the spherical formulas; it equals the WGS84 semi-major
        /// axis.
        /// </summary>
        public const double EarthRadius = 6378137;

        /// <summary>
        /// Initial great-circle bearing in degrees clockwise from north. Example: from (0,0) to
        /// longitude 1, latitude 0, y = sin(1°) and x = 0, so Atan2 gives 90.
        /// </summary>
        public static double GetBearing(Point2D source, Point2D destination)
        {
            var lat1 = source.Y.ToRadians();
            var lon1 = source.X.ToRadians();
            var lat2 = destination.Y.ToRadians();
            var deltaLon = destination.X.ToRadians() - lon1;

            var y = Math.Sin(deltaLon) * Math.Cos(lat2);
            var x = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(deltaLon);
            var angle = Math.Atan2(y, x).ToDegrees();

            // Atan2 gives -180..180, so a bearing of -90 becomes 270.
            if (angle < 0)
            {
                angle += 360.0;
            }
            return angle;
        }

        /// <summary>
        /// Calculates the  end point given the start point, azimuth and distance
        /// </summary>
        public static Point2D GetDestinationCoordinateGeodesic(Point2D source, double bearing, double meterDistance)
        {
            // Solved on the WGS84 ellipsoid; the result is turned back into X = longitude, Y =
            // latitude.
            var destination = GeodeticCalculator.CalculateEndingGlobalCoordinates(Ellipsoid.WGS84, source.ToGlobalCoordinates(), new Angle(bearing), meterDistance); 
            return new Point2D(destination.Longitude.Degrees, destination.Latitude.Degrees);
        }
        /// <summary>
        /// Spherical version; it always returns a GnssPosition and does not wrap the longitude,
        /// which can leave -180..180 near the antimeridian.
        /// </summary>
        public static GnssPosition GetDestinationCoordinate(Point2D source, double bearing, double meterDistance)
        {
            var lat1 = source.Y.ToRadians();
            var lon1 = source.X.ToRadians();
            var bearingRadians = bearing.ToRadians();
            // Angular distance, e.g. 111,319 m / 6,378,137 m ≈ 0.01745 rad, about one degree.
            var distanceRadians = meterDistance / EarthRadius;

            var lat2 = Math.Asin(Math.Sin(lat1) * Math.Cos(distanceRadians) +
                                 Math.Cos(lat1) * Math.Sin(distanceRadians) * Math.Cos(bearingRadians));
            var temp1 = Math.Sin(bearingRadians) * Math.Sin(distanceRadians) * Math.Cos(lat1);
            var temp2 = Math.Cos(distanceRadians) - Math.Sin(lat1) * Math.Sin(lat2);
            var lon2 = lon1 + Math.Atan2(temp1, temp2);

            if (source is GnssPosition gnssPosition)
            {
                // If a position and not just a coordinate is received, create a new position with source position values to preserve positioning data
                return new GnssPosition(gnssPosition)
                {
                    Latitude = lat2.ToDegrees(),
                    Longitude = lon2.ToDegrees(),

                    TimeStamp = gnssPosition.TimeStamp,
                    TrueHeading = gnssPosition.TrueHeading,
                    Speed = gnssPosition.Speed,
                    ReceiveTime = gnssPosition.ReceiveTime
                };
            }

            var point3D = source as Point3D;
            // Plain coordinates get the current UTC time, with Z as altitude for a Point3D and 0
            // otherwise.
            return new GnssPosition(DateTime.UtcNow, lat2.ToDegrees(), lon2.ToDegrees(), point3D?.Z ?? 0);
        }

        /// <summary>
        /// Haversine distance in meters on the sphere, ignoring elevation. One degree of longitude
        /// on the equator gives 0.017453 × 6378137 ≈ 111,319 m.
        /// </summary>
        public static GeoDistance GetDistance(Point2D source, Point2D destination)
        {
            var Rlat1 = source.Y.ToRadians();
            var Rlat2 = destination.Y.ToRadians();
            var DifLat = Math.Abs(destination.Y - source.Y).ToRadians();
            var DifLong = Math.Abs(destination.X - source.X).ToRadians();

            var A = Math.Pow(Math.Sin(DifLat / 2), 2) + Math.Cos(Rlat1) * Math.Cos(Rlat2) * Math.Pow(Math.Sin(DifLong / 2), 2);
            var Distance = 2.0 * Math.Atan2(Math.Sqrt(A), Math.Sqrt(1 - A)) * EarthRadius;
            return new GeoDistance(Distance);
        }

        public static GeoDistance GetDistance3D(Point3D source, Point3D destination)
        {
            var measurement = GeodeticCalculator.CalculateGeodeticMeasurement(Ellipsoid.WGS84, source.ToGlobalPosition(), destination.ToGlobalPosition());
            return new GeoDistance(measurement.PointToPointDistance);
        }

        public static GlobalPosition ToGlobalPosition(this Point3D point)
        {
            return new GlobalPosition(point.ToGlobalCoordinates(), point.Z);
        }

        public static GlobalCoordinates ToGlobalCoordinates(this Point2D point)
        {
            // GlobalCoordinates takes latitude first, so Y comes before X.
            return new GlobalCoordinates(new Angle(point.Y), new Angle(point.X));
        }

        /// <summary>
        /// Offset of position from track A→B, taken as distance A→position times the sine of the
        /// bearing difference; left of the track is negative. Example: AB 90°, AP 80° gives
        /// difference 10, below 180, so negative.
        /// </summary>
        public static GeoDistance GetCrossTrackError(Point2D pointA, Point2D pointB, Point2D position)
        {
            var distAp = GetDistance(pointA, position);
            var bearingAp = GetBearing(pointA, position);
            var bearingAb = GetBearing(pointA, pointB);
            var crossTrackError = bearingAb - bearingAp;
            // A difference of 180 puts position behind A on the track line, reported as zero
            // offset.
            if ((Math.Abs(Math.Abs(crossTrackError) - 180)) < 0.001)
            {
                return new GeoDistance(0);
            }

            var grad = crossTrackError.ToRadians();
            var dxt = distAp.Meters * Math.Sin(grad);

            if (NormalizeAngle(crossTrackError) < 180)
            {
                dxt = Math.Abs(dxt) * -1;
            }
            else
            {
                dxt = Math.Abs(dxt);
            }
            return new GeoDistance(dxt);
        }

        /// <summary>
        /// Convert an angle from 0 being north and increasing clockwise around the compass to being East and increaseing counterclockwise (as in a normal Cartesian system)
        /// </summary>
        public static double BearingToCartesianAngle(double bearing)
        {
            // Bearing 0 gives 90, bearing 90 gives 0, bearing 180 gives -90, normalized to 270.
            return GreatCircle.NormalizeAngle(-bearing + 90);
        }

        /// <summary>
        /// Reduce angle to range of 0-360, where 0 can be considered either North or East.
        /// </summary>
        public static double NormalizeAngle(double angle)
        {
            // Finite input ends in [0, 360): -370 % -360 = -10, plus 360 gives 350; -360 becomes
            // 0; -720 becomes 360, then reduced to 0 below.
            if (angle < 0)
            {
                if (angle < -360)
                {
                    angle = (angle % -360) + 360;
                }
                else
                {
                    angle += 360;
                }
            }
            if (angle >= 360)
            {
                angle %= 360;
            }
            return angle;
        }

        /// <summary>
        /// Tolerance is in whole degrees. With tolerance 5, 359 and 1 differ by 358, but shifted by
        /// 5 they are 4 and 6, within 5, so the result is true.
        /// </summary>
        public static bool AreWithinTolerance(double angle, double angle2, int tolerance)
        {
            angle = NormalizeAngle(angle);
            angle2 = NormalizeAngle(angle2);
            
            // We use this method of tolerance because it still works for angles < tolerance (No wrap) and also 359.9999 < tolerance (wrap).

            if (Math.Abs(angle - angle2) <= tolerance)
            {
                return true;
            }

            // If not close, check with each angle added (wraps can be close even if no close by above logic)
            angle = GreatCircle.NormalizeAngle(angle + tolerance);
            angle2 = GreatCircle.NormalizeAngle(angle2 + tolerance);

            if (Math.Abs(angle - angle2) <= tolerance)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Linear haversine scan; ties keep the earlier point because the comparison is strict, and
        /// an empty sequence returns null with Double.MaxValue.
        /// </summary>
        public static (Point2D Point, GeoDistance Distance) GetClosestPoint(IEnumerable<Point2D> points, Point2D current)
        {
            Point2D closest = null;
            var closestDistance = new GeoDistance(Double.MaxValue);

            var points2 = points.ToArray();
            foreach (var point in points2)
            {
                // Find closest passing point
                var distance = GetDistance(point, current);
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closest = point;
                }
            }
            return (closest, closestDistance);
        }

        /// <summary>
        /// Planar intersection treating X and Y as flat; t1 and t2 both in [0, 1] mean the segments
        /// cross. Example: (0,0)-(2,2) and (0,2)-(2,0) give denominator 8, t1 = t2 = 0.5 and point
        /// (1,1).
        /// </summary>
        public static Point2D FindIntersection(Point2D p1, Point2D p2, Point2D p3, Point2D p4, out bool linesIntersect, out bool segmentsIntersect)
        {
            // Get the segments' parameters.
            var dx12 = p2.X - p1.X;
            var dy12 = p2.Y - p1.Y;
            var dx34 = p4.X - p3.X;
            var dy34 = p4.Y - p3.Y;

            // Solve for t1 and t2
            var denominator = (dy12 * dx34 - dx12 * dy34);

            var t1 = ((p1.X - p3.X) * dy34 + (p3.Y - p1.Y) * dx34) / denominator;
            
            if (double.IsInfinity(t1))
            {
                // The lines are parallel (or close enough to it).
                linesIntersect = false;
                segmentsIntersect = false;

                return null;
            }

            linesIntersect = true;

            var t2 = ((p3.X - p1.X) * dy12 + (p1.Y - p3.Y) * dx12) / -denominator;

            // Find the point of intersection.
            segmentsIntersect = ((t1 >= 0) && (t1 <= 1) && (t2 >= 0) && (t2 <= 1));
            return new Point2D(p1.X + dx12 * t1, p1.Y + dy12 * t1);
        }
    }
}
