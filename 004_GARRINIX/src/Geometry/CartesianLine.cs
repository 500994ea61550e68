/*
 * Models a segment between two mutable points and derives planar measures such as midpoint,
 * length, slope, deltas and angles, plus approximate metric distances that treat X as longitude
 * and Y as latitude in degrees. Instance properties store nothing and call the static two-point
 * helpers, so every read is recomputed from the current StartPoint and EndPoint. Metric values are
 * scaled by CalculateDegreeToMeter, which returns metres per degree of longitude in X and of
 * latitude in Y. Angles come from Math.Atan2, counterclockwise from the positive X axis, and
 * bearings are taken as 90 minus that angle.
 */
using System;
using GARRINIX.Positioning;
using GARRINIX.Units;
using GnssPosition = GARRINIX.Positioning.GnssPosition;

namespace GARRINIX.Geometry
{
	public class CartesianLine
	{
		public CartesianLine ( Point2D startPoint , Point2D endPoint )
		{
			StartPoint = startPoint;
			EndPoint = endPoint;
		}

		public Point2D StartPoint { get; set; }

		public Point2D EndPoint { get; set; }

		public Point2D MidPoint
		{
			get
			{
				return new Point2D ( ( StartPoint.X + EndPoint.X ) / 2.0 , ( StartPoint.Y + EndPoint.Y ) / 2.0 );
			}
		}

		public double Distance
		{
			get
			{
				return GetCartesianDistance ( StartPoint , EndPoint );
			}
		}

		public GeoDistance GeoDistance
		{
			get
			{
				return GetGeoDistance ( StartPoint , EndPoint );
			}
		}
		/// <summary>
		/// Plain double division: a vertical line gives positive or negative infinity, and
		/// identical points give NaN.
		/// </summary>
		public double Slope
		{
			get
			{
				return GetSlope ( StartPoint , EndPoint );
			}
		}

		public double Dx
		{
			get
			{
				return GetDx ( StartPoint , EndPoint );
			}
		}

		public double Dy
		{
			get
			{
				return GetDy ( StartPoint , EndPoint );
			}
		}

		public Point2D DegreeToMeter
		{
			get
			{
				// The scale is taken at the mean latitude of both ends, so HorizontalDistance and
				// VerticalDistance use that scale and keep the sign of Dx and Dy.
				return CalculateDegreeToMeter ( (StartPoint.Y + EndPoint.Y) / 2.0 );
			}
		}

		public GeoDistance HorizontalDistance
		{
			get
			{
				return new GeoDistance ( Dx * DegreeToMeter.X );
			}
		}

		public GeoDistance VerticalDistance
		{
			get
			{
				return new GeoDistance ( Dy * DegreeToMeter.Y );
			}
		}

		/// <summary>
		/// Returns the angle from this cartesian line in degrees in the range -180 - 180
		/// </summary>
		public double AngleInDegrees
		{
			get
			{
				return GetAngleInDegrees ( StartPoint , EndPoint );
			}
		}

		public double Bearing
		{
			get
			{
				// Not normalised: an angle of 0 (toward +X) gives 90 and 90 (toward +Y) gives 0,
				// so the range is -90 to 270.
				return 90 - AngleInDegrees;
			}
		}

		public double AngleInRadians
		{
			get
			{
				return GetAngleInRadians ( StartPoint , EndPoint );
			}
		}

        public static Point2D CalculateDegreeToMeter(double latitude)
        {
            var latitudeRad = latitude.ToRadians();
            // Cosine series in latitude giving metres per degree of latitude; at the equator it
            // gives about 110574.27.
            var y = 111132.92 + (-559.82 * Math.Cos(2 * latitudeRad)) + (1.175 * Math.Cos(4 * latitudeRad)) + (-0.0023 * Math.Cos(6 * latitudeRad));
            // Metres per degree of longitude; at the equator it gives about 111319.46, and it
            // shrinks with the cosine toward the poles.
            var x = 111412.84 * Math.Cos(latitudeRad) + (-93.5 * Math.Cos(3 * latitudeRad)) + (0.118 * Math.Cos(5 * latitudeRad));

            return new Point2D(x, y);
        }

        protected bool Equals ( CartesianLine other )
        {
            // Order matters, so a line and its reverse are not equal; other must be non-null,
            // which the override below checks first.
            return StartPoint.Equals ( other.StartPoint ) && EndPoint.Equals ( other.EndPoint );
        }

        public override bool Equals ( object obj )
        {
            if (ReferenceEquals ( null , obj ))
            {
                return false;
            }
            if (ReferenceEquals ( this , obj ))
            {
                return true;
            }
            // An exact type match is required, so a subclass instance never equals a base
            // CartesianLine.
            if (obj.GetType ( ) != GetType ( ))
            {
                return false;
            }
            return Equals ( (CartesianLine) obj );
        }


        public override int GetHashCode ( )
		{
			// Multiplication binds before XOR, so the hash is order-sensitive and matches Equals,
			// which also depends on order.
			return StartPoint.GetHashCode() * 397 ^ EndPoint.GetHashCode();
		}

		public CartesianLine Slide ( double distance )
		{
			// Both ends move by the same vector along the line's own direction; for (0,0)-(3,4)
			// and distance 5 the angle is 53.13 degrees, so the result is (3,4)-(6,8). A negative
			// distance moves backward.
			var newStartPoint = CalculateEndpoint(AngleInDegrees, StartPoint, distance);
			var newEndPoint = CalculateEndpoint(AngleInDegrees, EndPoint, distance);

			return new CartesianLine(newStartPoint, newEndPoint);
		}

		/// <summary>
		/// Calculate the angle between two points (in Degrees), using Math.Atan2
		/// </summary>
		/// <returns>The angle, </returns>
		public static double GetAngleInDegrees ( Point2D point1 , Point2D point2 )
		{
			return GetAngleInRadians(point1, point2).ToDegrees();
		}

		/// <summary>
		/// Gets the bearing of a given coordinate, bearing is angle from north in degrees at destination point
		/// </summary>
		/// <param name="point1"></param>
		/// <param name="point2"></param>
		/// <returns></returns>
		public static double GetBearing(Point2D point1, Point2D point2)
		{
			return 90 - GetAngleInDegrees(point1, point2);
		}

		public static double GetAngleInRadians ( Point2D point1 , Point2D point2 )
		{
			// Vector from point1 to point2, so swapping the arguments turns the angle by 180
			// degrees.
			var dx = point2.X - point1.X;
			var dy = point2.Y - point1.Y;
			return Math.Atan2(dy, dx);
		}

		public static double GetSlope(Point2D point1, Point2D point2)
		{
			var dy = GetDy(point1, point2);
			var dx = GetDx(point1, point2);

			return dy / dx;
		}


		private static double GetDx(Point2D point1, Point2D point2)
		{
			return (point2.X - point1.X);
		}

		private static double GetDy(Point2D point1, Point2D point2)
		{
			return (point2.Y - point1.Y);
		}

		public static double GetCartesianDistance(Point2D point1, Point2D point2)
		{
			var h = Math.Pow(point1.X - point2.X, 2);
			var v = Math.Pow(point1.Y - point2.Y, 2);
			return Math.Sqrt(h + v);
		}


		/// <summary>
		/// Calculate the intersection of two lines using the 
		/// two-point line-slope equation
		/// </summary>
		/// <param name="line">First line</param>
		/// <param name="line2">Second line</param>
		/// <remarks>Could be further generalized by finding the slopes as well</remarks>
		public static Point2D GetIntersection (CartesianLine line , CartesianLine line2 )
		{
			return GetIntersection ( line.StartPoint , line.EndPoint , line2.StartPoint , line2.EndPoint );
		}

		/// <summary>
		/// Calculate the intersection of two lines using the 
		/// two-point line-slope equation
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <param name="c"></param>
		/// <param name="d"></param>
		/// <remarks>Could be further generalized by finding the slopes as well</remarks>
		public static Point2D GetIntersection ( Point2D a , Point2D b , Point2D c , Point2D d )
		{
			// Each line is written as A*x + B*y = C and solved by Cramer's rule. The lines are
			// infinite, so the point may lie outside both segments; for (0,0)-(2,2) and
			// (0,2)-(2,0), det is -8 and the result is (1,1).
			var A1 = b.Y - a.Y;
			var B1 = a.X - b.X;
			var C1 = A1 * a.X + B1 * a.Y;

			var A2 = d.Y - c.Y;
			var B2 = c.X - d.X;
			var C2 = A2 * c.X + B2 * c.Y;

			var det = A1 * B2 - A2 * B1;

			// A zero determinant means parallel or coincident lines, and the method returns null.
			if (det.Equals ( 0.0 )) return null;

			var x = (B2 * C1 - B1 * C2) / det;
			var y = (A1 * C2 - A2 * C1) / det;

			return new Point2D ( x , y );
		}

		public static Point2D CalculateEndpoint ( double dy , double dx , Point2D startPoint , double distance )
		{
			// Atan2 already returns radians, so the private overload is told not to convert again.
			var angle = Math.Atan2 ( dy , dx );
			return CalculateEndpoint ( angle , startPoint , distance , true );
		}

		public static Point2D CalculateEndpoint ( double angle , Point2D startPoint , double distance )
		{
			// This overload expects degrees.
			return CalculateEndpoint ( angle , startPoint , distance , false );
		}

		private static Point2D CalculateEndpoint ( double angle , Point2D startPoint , double distance , bool isRadians )
		{
			// Angle 0 moves along +X and 90 degrees along +Y.
			var radians = isRadians ? angle : angle.ToRadians();
			var y = distance * Math.Sin ( radians );
			var x = distance * Math.Cos ( radians );
			return new Point2D ( startPoint.X + x , startPoint.Y + y );
		}

		public static double RadiansToDegrees ( double radians )
		{
			return radians * (180 / Math.PI);
		}

		/// <summary>
		/// Reverses the current CartesianLine
		/// </summary>
		public void Reverse ( )
		{
			// Swaps in place; the static overload below leaves its argument unchanged and returns
			// a new line.
			var start = StartPoint;
			StartPoint = EndPoint;
			EndPoint = start;
		}

		/// <summary>
		/// Reverses the passed CartesianLine
		/// </summary>
		public static CartesianLine Reverse ( CartesianLine cartesianLine )
		{
			return new CartesianLine ( cartesianLine.EndPoint , cartesianLine.StartPoint );
		}

        [Obsolete]
		public static GnssPosition GetDestinationCoordinate ( Point2D point2D , double bearing , double meters )
		{
            // Turns the compass bearing back into a math angle, so bearing 0 becomes 90 degrees
            // and the whole move goes into latitude.
            var angle = (90-bearing).ToRadians(); //need angle from north

            var sinAngle = Math.Sin(angle); //dlat
            var cosAngle = Math.Cos(angle); //dlon

            // Scale is taken at the start latitude only and held constant for the whole move.
            var degreeToMeter = CalculateDegreeToMeter(point2D.Y);

            var dLong = (cosAngle / degreeToMeter.X) * meters; //convert from meters to degrees in longitude
            var dLat = (sinAngle / degreeToMeter.Y) * meters; //convert from meters to degrees in latitude

            //get the new point
            var newPoint = new Point2D(point2D.X + dLong, point2D.Y + dLat);

            // A GnssPosition input is copied and gets new coordinates and the current UTC time;
            // any other Point2D yields a fresh position.
            var gnssPosition = point2D as GnssPosition;

            if(gnssPosition != null)
            {
                return new GnssPosition(gnssPosition)
                {
                    TimeStamp = DateTime.UtcNow,
                    Latitude = newPoint.Y,
                    Longitude = newPoint.X
                };
            }

            return new GnssPosition(DateTime.UtcNow, newPoint.Y, newPoint.X, 0);
        }

		public static GeoDistance GetGeoDistance ( Point2D a , Point2D b )
		{
			// Flat Pythagorean distance, scaled at a's latitude rather than at the mean latitude
			// used by the DegreeToMeter property.
			var degreeToMeter = CalculateDegreeToMeter ( a.Y );
			var deltaX = degreeToMeter.X * GetDx ( a , b );
			var deltaY = degreeToMeter.Y * GetDy ( a , b );
			return new GeoDistance ( Math.Sqrt ( Math.Pow ( deltaX , 2 ) + Math.Pow ( deltaY , 2 ) ) );
		}
    }
}
