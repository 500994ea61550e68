using System;
using GARRINIX.Geometry;

namespace GARRINIX
{
    /// <summary>
    /// Defines an A-B line from one point to another.
    /// </summary>
    public class FieldABLine : IEquatable<FieldABLine>
    {
        private ABLineOrientation _orientation;
        private Point2D _pointA;
        private Point2D _pointB;

        /// <summary>
        /// Constructor with values.
        /// </summary>
        /// <param name="pointA">The initial point of the line.</param>
        /// <param name="pointB">The ending point of the line.</param>
        /// <param name="orientation">The orientation of the line.</param>
        public FieldABLine(Point2D pointA, Point2D pointB, ABLineOrientation orientation)
        {
            // Each setter recalculates, so the bearings stay zero until both points are set; the
            // final call repeats the last setter's work.
            PointA = pointA;
            PointB = pointB;
            Orientation = orientation;
            Calculate();
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public FieldABLine()
        {

        }
        
        /// <summary>
        /// Gets the bearing in degrees from point A to point B in the forward direction.
        /// </summary>
        public double ABLineBearing { get; private set; }
        /// <summary>
        /// Gets the bearing for a line going from the bottom of the field to the top, parallel to the provided orientation. 
        /// </summary>
        public double BottomToTopBearing { get; private set; }
        /// <summary>
        /// Gets the bearing for a line going from the left side of the field to the right, parallel to the provided orientation.
        /// </summary>
        public double LeftToRightBearing { get; private set; }

        /// <summary>
        /// The orientation for the A-B line.  This helps determine where the turns should occur along this line.
        /// </summary>
        public ABLineOrientation Orientation
        {
            get => _orientation;
            // Any change to the orientation or either point recalculates all five bearings at
            // once, so they always match the current inputs.
            set
            {
                _orientation = value;
                Calculate();
            }
        }

        /// <summary>
        /// Gets or sets the starting point 
        /// </summary>
        public Point2D PointA
        {
            get => _pointA;
            set
            {
                _pointA = value;
                Calculate();
            }
        }

        /// <summary>
        /// Gets or sets the ending point.
        /// </summary>
        public Point2D PointB
        {
            get => _pointB;
            set
            {
                _pointB = value;
                Calculate();
            }
        }
        /// <summary>
        /// Gets the bearing for a line going from the right side of the field to the left, parallel to the provided orientation.
        /// </summary>
        public double RightToLeftBearing { get; private set; }
        /// <summary>
        /// Gets the bearing for a line going from the top of the field to the bottom, parallel to the provided orientation.
        /// </summary>
        public double TopToBottomBearing { get; private set; }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(FieldABLine other)
        {
            // The cast makes this a reference null check instead of a call into the overloaded
            // operator below.
            if ((object) other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Only the orientation and the two points count; the bearings follow from them and are
            // left out.
            return _orientation == other._orientation && Equals(_pointA, other._pointA) && Equals(_pointB, other._pointB);
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type match, so an object of a derived type passed here is never equal.
            return obj.GetType() == typeof(FieldABLine) && Equals((FieldABLine) obj);
        }

        /// <summary>
        /// Serves as the default hash function. 
        /// </summary>
        /// <returns>
        /// A hash code for the current object.
        /// </returns>
        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the same fields Equals compares. Unchecked lets the multiply by 397
                // wrap instead of throwing, and a null point contributes 0.
                var hashCode = (int) _orientation;
                hashCode = (hashCode * 397) ^ (_pointA != null ? _pointA.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (_pointB != null ? _pointB.GetHashCode() : 0);
                return hashCode;
            }
        }

        #region Equality Operators

        /// <summary>
        /// Equality operator.
        /// </summary>
        /// <param name="left">The left object.</param>
        /// <param name="right">The right object.</param>
        /// <returns>True if equal; false otherwise.</returns>
        public static bool operator ==(FieldABLine left, FieldABLine right)
        {
            // The static object.Equals returns true for two nulls and false when only one side is
            // null, before it calls Equals.
            return Equals(left, right);
        }

        /// <summary>
        /// Inequality operator.
        /// </summary>
        /// <param name="left">The left object.</param>
        /// <param name="right">The right object.</param>
        /// <returns>True if not equal; false otherwise.</returns>
        public static bool operator !=(FieldABLine left, FieldABLine right)
        {
            return !Equals(left, right);
        }

        #endregion

        /// <summary>
        /// Moves point B to a new location.
        /// </summary>
        /// <param name="pointB">The new point to move to.</param>
        public void MoveB(Point3D pointB)
        {
            // The 3D point is stored through the PointB setter, which recalculates the bearings.
            if (pointB == null)
                throw new ArgumentNullException(nameof(pointB));

            PointB = pointB;
        }

        /// <summary>
        /// Calculates the directions based on the orientation of the method.
        /// </summary>
        private void Calculate()
        {
            // With either point missing every bearing is zero, matching the state after the
            // default constructor.
            if (PointA == null || PointB == null)
            {
                ABLineBearing = 0;
                BottomToTopBearing = 0;
                LeftToRightBearing = 0;
                TopToBottomBearing = 0;
                RightToLeftBearing = 0;
                return;
            }
            
            // ABLineBearing is stored as GreatCircle returns it; only the four derived bearings go
            // through AdjustBearing.
            ABLineBearing = GreatCircle.GetBearing(PointA, PointB);
            // Each edge direction is the A-B bearing shifted by a multiple of 90 degrees chosen by
            // the orientation. Example: BottomLeftToBottomRight with an A-B bearing of 80 gives
            // bottom-to-top 80 - 90 = -10, adjusted to 350.
            BottomToTopBearing = AdjustBearing(GetBottomToTopBearing());
            LeftToRightBearing = AdjustBearing(GetLeftToRightBearing());
            TopToBottomBearing = AdjustBearing(GetTopToBottomBearing());
            RightToLeftBearing = AdjustBearing(GetRightToLeftBearing());
        }

        /// <summary>
        /// Adjusts the bearing such that it is 0-360.
        /// </summary>
        /// <param name="bearing">The bearing to adjust.</param>
        /// <returns>The adjusted bearing.</returns>
        private double AdjustBearing(double bearing)
        {
            // Negative values get 360 added once, and values above 360 lose 360 until they are at
            // most 360. Examples: -10 gives 350, 450 gives 90, and exactly 360 is returned as 360.
            if (bearing < 0) return 360 + bearing;
            while (bearing > 360) bearing -= 360;
            return bearing;
        }

        /// <summary>
        /// Gets the bearing for a line going from the bottom of the field to the top, parallel to the provided orientation.
        /// </summary>
        private double GetBottomToTopBearing()
        {
            // The orientation names the field edge that A-B runs along and its direction. Example:
            // TopLeftToTopRight runs along the top edge, so an A-B bearing of 90 gives
            // bottom-to-top 0.
            switch (Orientation)
            {
                case ABLineOrientation.BottomLeftToTopLeft:
                    return ABLineBearing;
                case ABLineOrientation.BottomLeftToBottomRight:
                    return ABLineBearing - 90;
                case ABLineOrientation.TopLeftToBottomLeft:
                    return ABLineBearing - 180;
                case ABLineOrientation.TopLeftToTopRight:
                    return ABLineBearing - 90;
                case ABLineOrientation.TopRightToTopLeft:
                    return ABLineBearing - 270;
                case ABLineOrientation.TopRightToBottomRight:
                    return ABLineBearing - 180;
                case ABLineOrientation.BottomRightToTopRight:
                    return ABLineBearing;
                case ABLineOrientation.BottomRightToBottomLeft:
                    return ABLineBearing - 270;
                default:
                    // An undefined orientation throws here. Because Calculate runs from the
                    // setters, the setter that made it current throws once both points are set.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Gets the bearing for a line going from the top of the field to the bottom, parallel to the provided orientation.
        /// </summary>
        private double GetTopToBottomBearing()
        {
            // In every case this is the bottom-to-top value plus 180 before adjustment, so the two
            // always point opposite ways.
            switch (Orientation)
            {
                case ABLineOrientation.BottomLeftToTopLeft:
                    return ABLineBearing + 180;
                case ABLineOrientation.BottomLeftToBottomRight:
                    return ABLineBearing + 90;
                case ABLineOrientation.TopLeftToBottomLeft:
                    return ABLineBearing;
                case ABLineOrientation.TopLeftToTopRight:
                    return ABLineBearing + 90;
                case ABLineOrientation.TopRightToTopLeft:
                    return ABLineBearing - 90;
                case ABLineOrientation.TopRightToBottomRight:
                    return ABLineBearing;
                case ABLineOrientation.BottomRightToTopRight:
                    return ABLineBearing + 180;
                case ABLineOrientation.BottomRightToBottomLeft:
                    return ABLineBearing - 90;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Gets the bearing for a line going from the left side of the field to the right, parallel to the provided orientation.
        /// </summary>
        private double GetLeftToRightBearing()
        {
            // In every case this is the bottom-to-top value plus 90 before adjustment, a right
            // angle clockwise from it.
            switch (Orientation)
            {
                case ABLineOrientation.BottomLeftToTopLeft:
                    return ABLineBearing + 90;
                case ABLineOrientation.BottomLeftToBottomRight:
                    return ABLineBearing;
                case ABLineOrientation.TopLeftToBottomLeft:
                    return ABLineBearing - 90;
                case ABLineOrientation.TopLeftToTopRight:
                    return ABLineBearing;
                case ABLineOrientation.TopRightToTopLeft:
                    return ABLineBearing - 180;
                case ABLineOrientation.TopRightToBottomRight:
                    return ABLineBearing - 90;
                case ABLineOrientation.BottomRightToTopRight:
                    return ABLineBearing + 90;
                case ABLineOrientation.BottomRightToBottomLeft:
                    return ABLineBearing - 180;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Gets the bearing for a line going from the right side of the field to the left, parallel to the provided orientation.
        /// </summary>
        private double GetRightToLeftBearing()
        {
            // In every case this is the left-to-right value plus 180 before adjustment, so the two
            // always point opposite ways.
            switch (Orientation)
            {
                case ABLineOrientation.BottomLeftToTopLeft:
                    return ABLineBearing + 270;
                case ABLineOrientation.BottomLeftToBottomRight:
                    return ABLineBearing + 180;
                case ABLineOrientation.TopLeftToBottomLeft:
                    return ABLineBearing + 90;
                case ABLineOrientation.TopLeftToTopRight:
                    return ABLineBearing + 180;
                case ABLineOrientation.TopRightToTopLeft:
                    return ABLineBearing;
                case ABLineOrientation.TopRightToBottomRight:
                    return ABLineBearing + 90;
                case ABLineOrientation.BottomRightToTopRight:
                    return ABLineBearing + 270;
                case ABLineOrientation.BottomRightToBottomLeft:
                    return ABLineBearing;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
