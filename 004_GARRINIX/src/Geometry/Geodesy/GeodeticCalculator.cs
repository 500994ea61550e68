using System;

namespace GARRINIX.Geometry.Geodesy
{
    /// <summary>
    /// Solves the direct and inverse geodetic problems on an ellipsoid with Vincenty's formulae
    /// (T. Vincenty, "Direct and inverse solutions of geodesics on the ellipsoid with application
    /// of nested equations", Survey Review XXIII, 176, 1975).
    /// </summary>
    public static class GeodeticCalculator
    {
        #region Constants

        /// <summary>
        /// The iterations stop once the change falls below this many radians (about 0.006 mm on
        /// the earth).
        /// </summary>
        private const double Tolerance = 1e-12;

        /// <summary>
        /// Upper bound on the iterations; the inverse formula converges slowly or not at all for
        /// nearly antipodal points, and the last value is used then.
        /// </summary>
        private const int MaxIterations = 200;

        #endregion

        /// <summary>
        /// Direct problem: the point reached from a start point by travelling a distance along the
        /// geodesic that leaves it at the given bearing (clockwise from north).
        /// </summary>
        /// <param name="ellipsoid">Reference ellipsoid.</param>
        /// <param name="start">Start point.</param>
        /// <param name="startBearing">Initial bearing at the start point.</param>
        /// <param name="distance">Distance along the geodesic in meters.</param>
        /// <returns>The coordinates of the end point. The longitude is not wrapped to -180..180.</returns>
        public static GlobalCoordinates CalculateEndingGlobalCoordinates(Ellipsoid ellipsoid, GlobalCoordinates start, Angle startBearing, double distance)
        {
            var a = ellipsoid.SemiMajorAxis;
            var b = ellipsoid.SemiMinorAxis;
            var f = ellipsoid.Flattening;

            var phi1 = start.Latitude.Radians;
            var alpha1 = startBearing.Radians;
            var sinAlpha1 = Math.Sin(alpha1);
            var cosAlpha1 = Math.Cos(alpha1);

            // Reduced latitude of the start point.
            var tanU1 = (1.0 - f) * Math.Tan(phi1);
            var cosU1 = 1.0 / Math.Sqrt(1.0 + tanU1 * tanU1);
            var sinU1 = tanU1 * cosU1;

            // Angular distance on the auxiliary sphere from the equator to the start point.
            var sigma1 = Math.Atan2(tanU1, cosAlpha1);
            // Azimuth of the geodesic at the equator.
            var sinAlpha = cosU1 * sinAlpha1;
            var cosSqAlpha = 1.0 - sinAlpha * sinAlpha;
            var uSq = cosSqAlpha * (a * a - b * b) / (b * b);
            var bigA = 1.0 + uSq / 16384.0 * (4096.0 + uSq * (-768.0 + uSq * (320.0 - 175.0 * uSq)));
            var bigB = uSq / 1024.0 * (256.0 + uSq * (-128.0 + uSq * (74.0 - 47.0 * uSq)));

            var sigmaFirst = distance / (b * bigA);
            var sigma = sigmaFirst;
            double sinSigma;
            double cosSigma;
            double cos2SigmaM;
            var iterations = 0;
            while (true)
            {
                cos2SigmaM = Math.Cos(2.0 * sigma1 + sigma);
                sinSigma = Math.Sin(sigma);
                cosSigma = Math.Cos(sigma);
                var deltaSigma = DeltaSigma(bigB, sinSigma, cosSigma, cos2SigmaM);
                var previous = sigma;
                sigma = sigmaFirst + deltaSigma;
                if (Math.Abs(sigma - previous) < Tolerance || ++iterations >= MaxIterations)
                {
                    break;
                }
            }

            cos2SigmaM = Math.Cos(2.0 * sigma1 + sigma);
            sinSigma = Math.Sin(sigma);
            cosSigma = Math.Cos(sigma);

            var tmp = sinU1 * sinSigma - cosU1 * cosSigma * cosAlpha1;
            var phi2 = Math.Atan2(sinU1 * cosSigma + cosU1 * sinSigma * cosAlpha1,
                                  (1.0 - f) * Math.Sqrt(sinAlpha * sinAlpha + tmp * tmp));
            // Difference in longitude on the auxiliary sphere, then on the ellipsoid.
            var lambda = Math.Atan2(sinSigma * sinAlpha1, cosU1 * cosSigma - sinU1 * sinSigma * cosAlpha1);
            var c = f / 16.0 * cosSqAlpha * (4.0 + f * (4.0 - 3.0 * cosSqAlpha));
            var bigL = lambda - (1.0 - c) * f * sinAlpha *
                       (sigma + c * sinSigma * (cos2SigmaM + c * cosSigma * (-1.0 + 2.0 * cos2SigmaM * cos2SigmaM)));

            var lambda2 = start.Longitude.Radians + bigL;

            return new GlobalCoordinates(new Angle(phi2.ToDegrees()), new Angle(lambda2.ToDegrees()));
        }

        /// <summary>
        /// Inverse problem: the distance between two positions. The geodesic is solved on the
        /// ellipsoid raised by the mean elevation of the two positions, and the elevation
        /// difference is then added as the other leg of a right triangle.
        /// </summary>
        /// <param name="ellipsoid">Reference ellipsoid.</param>
        /// <param name="start">First position.</param>
        /// <param name="end">Second position.</param>
        public static GeodeticMeasurement CalculateGeodeticMeasurement(Ellipsoid ellipsoid, GlobalPosition start, GlobalPosition end)
        {
            var meanElevation = (start.Elevation + end.Elevation) / 2.0;
            var a = ellipsoid.SemiMajorAxis + meanElevation;
            var b = ellipsoid.SemiMinorAxis + meanElevation;

            var ellipsoidalDistance = CalculateGeodesicDistance(a, b, start.Coordinates, end.Coordinates);
            var deltaElevation = end.Elevation - start.Elevation;

            return new GeodeticMeasurement(Math.Sqrt(ellipsoidalDistance * ellipsoidalDistance + deltaElevation * deltaElevation));
        }

        /// <summary>
        /// Vincenty's inverse formula: length in meters of the geodesic between two points on the
        /// ellipsoid with semi-axes a and b.
        /// </summary>
        private static double CalculateGeodesicDistance(double a, double b, GlobalCoordinates start, GlobalCoordinates end)
        {
            var f = (a - b) / a;

            var bigL = end.Longitude.Radians - start.Longitude.Radians;

            // Reduced latitudes.
            var tanU1 = (1.0 - f) * Math.Tan(start.Latitude.Radians);
            var cosU1 = 1.0 / Math.Sqrt(1.0 + tanU1 * tanU1);
            var sinU1 = tanU1 * cosU1;
            var tanU2 = (1.0 - f) * Math.Tan(end.Latitude.Radians);
            var cosU2 = 1.0 / Math.Sqrt(1.0 + tanU2 * tanU2);
            var sinU2 = tanU2 * cosU2;

            var lambda = bigL;
            double sinSigma;
            double cosSigma;
            double sigma;
            double cosSqAlpha;
            double cos2SigmaM;
            var iterations = 0;
            while (true)
            {
                var sinLambda = Math.Sin(lambda);
                var cosLambda = Math.Cos(lambda);
                var tmp = cosU1 * sinU2 - sinU1 * cosU2 * cosLambda;
                sinSigma = Math.Sqrt(cosU2 * sinLambda * cosU2 * sinLambda + tmp * tmp);
                if (sinSigma == 0.0)
                {
                    // The two points coincide.
                    return 0.0;
                }
                cosSigma = sinU1 * sinU2 + cosU1 * cosU2 * cosLambda;
                sigma = Math.Atan2(sinSigma, cosSigma);
                var sinAlpha = cosU1 * cosU2 * sinLambda / sinSigma;
                cosSqAlpha = 1.0 - sinAlpha * sinAlpha;
                // On an equatorial line cos^2 alpha is 0 and the term vanishes.
                cos2SigmaM = cosSqAlpha != 0.0 ? cosSigma - 2.0 * sinU1 * sinU2 / cosSqAlpha : 0.0;
                var c = f / 16.0 * cosSqAlpha * (4.0 + f * (4.0 - 3.0 * cosSqAlpha));
                var previous = lambda;
                lambda = bigL + (1.0 - c) * f * sinAlpha *
                         (sigma + c * sinSigma * (cos2SigmaM + c * cosSigma * (-1.0 + 2.0 * cos2SigmaM * cos2SigmaM)));
                if (Math.Abs(lambda - previous) < Tolerance || ++iterations >= MaxIterations)
                {
                    break;
                }
            }

            var uSq = cosSqAlpha * (a * a - b * b) / (b * b);
            var bigA = 1.0 + uSq / 16384.0 * (4096.0 + uSq * (-768.0 + uSq * (320.0 - 175.0 * uSq)));
            var bigB = uSq / 1024.0 * (256.0 + uSq * (-128.0 + uSq * (74.0 - 47.0 * uSq)));
            var deltaSigma = DeltaSigma(bigB, sinSigma, cosSigma, cos2SigmaM);

            return b * bigA * (sigma - deltaSigma);
        }

        /// <summary>
        /// Vincenty's series for the difference between the angular distance on the auxiliary
        /// sphere and the scaled geodesic length.
        /// </summary>
        private static double DeltaSigma(double bigB, double sinSigma, double cosSigma, double cos2SigmaM)
        {
            var cos2SigmaMSq = cos2SigmaM * cos2SigmaM;
            return bigB * sinSigma * (cos2SigmaM + bigB / 4.0 *
                   (cosSigma * (-1.0 + 2.0 * cos2SigmaMSq) -
                    bigB / 6.0 * cos2SigmaM * (-3.0 + 4.0 * sinSigma * sinSigma) * (-3.0 + 4.0 * cos2SigmaMSq)));
        }
    }
}
