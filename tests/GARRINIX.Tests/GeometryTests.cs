/*
 * Checks the ellipsoidal distance and destination against a known surveyed line, spherical
 * bearings against hand-worked cases, and WKB output byte for byte.
 */
using System;
using GARRINIX.Geometry;
using Xunit;

namespace GARRINIX.Tests
{
    /// <summary>
    /// Geodesy on the WGS84 ellipsoid and the sphere, and WKB output.
    /// </summary>
    public class GeometryTests
    {
        // Vincenty's own test line, Flinders Peak to Buninyong: 54972.271 m, leaving Flinders
        // Peak at 306°52'05.37".
        private static readonly Point3D FlindersPeak = new Point3D(144 + 25 / 60.0 + 29.52440 / 3600, -(37 + 57 / 60.0 + 3.72030 / 3600), 0);
        /// <summary>
        /// Points take longitude first and latitude second, with south negative, in decimal degrees
        /// built from degrees, minutes and seconds; e.g. 143 + 55/60 + 35.38390/3600 ≈ 143.926496.
        /// </summary>
        private static readonly Point3D Buninyong = new Point3D(143 + 55 / 60.0 + 35.38390 / 3600, -(37 + 39 / 60.0 + 10.15610 / 3600), 0);

        [Fact]
        public void VincentyDistanceBetweenKnownPoints()
        {
            // The tolerance is 0.001 m, one millimetre.
            Assert.Equal(54972.271, FlindersPeak.DistanceTo(Buninyong).Meters, 0.001);
        }

        [Fact]
        public void VincentyDestinationOfKnownLine()
        {
            var destination = GreatCircle.GetDestinationCoordinateGeodesic(FlindersPeak, 306 + 52 / 60.0 + 5.37 / 3600, 54972.271);

            // 1e-7 degrees of latitude is about one centimetre.
            Assert.Equal(Buninyong.Y, destination.Y, 1e-7);
            Assert.Equal(Buninyong.X, destination.X, 1e-7);
        }

        [Fact]
        public void GreatCircleBearingIsACompassBearing()
        {
            var origin = new Point2D(0, 0);

            // From (0,0) to longitude 90, latitude 45, the initial bearing is atan2(sin 90°·cos
            // 45°, sin 45°) = 45°.
            Assert.Equal(45, GreatCircle.GetBearing(origin, new Point2D(90, 45)), 1e-9);
            // Due west gives -90° from atan2, so this checks that bearings are normalised into the
            // range 0 to 360.
            Assert.Equal(270, GreatCircle.GetBearing(origin, new Point2D(-1, 0)), 1e-9);
        }

        [Fact]
        public void PolylineWkbIsALittleEndianLineString()
        {
            var line = new Polyline2D(new[] { new Point2D(1, 2), new Point2D(3, 4) });

            // LINESTRING(1 2, 3 4)
            Assert.Equal(Convert.FromHexString("010200000002000000000000000000F03F000000000000004000000000000008400000000000001040"), line.ToWkb());
        }
    }
}
