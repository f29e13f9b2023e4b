/*
 * Limits a Line to the span between P1 and P2. The overrides of GetPointForX and GetPointForY
 * return null outside the endpoints' extent. The base IsPointOnLine calls these overrides, so it
 * already returns false for points beyond the ends of a sloped segment. For horizontal and
 * vertical segments the base checks only one coordinate, so IsPointOnLine adds the missing extent
 * check.
 */
namespace Talvovik.Common.Geometry
{
    /// <summary>
    /// Represents a segment class in a geometric projection coordinates.
    /// </summary>
    public class Segment : Line
    {
        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="p1">Point1</param>
        /// <param name="p2">Point2</param>
        public Segment(Point3D p1, Point3D p2)
            : base(p1, p2)
        {
        }


        public override Point3D? GetPointForX(double x)
        {
            // Neither branch fires when P1.X equals P2.X, so no X range is enforced then. Example:
            // for P1 (0, 0) and P2 (4, 2), x = 5 returns null and x = 2 gives (2, 1).
            if ((P1.X < P2.X && (P1.X > x || P2.X < x)) ||
                (P1.X > P2.X && (P1.X < x || P2.X > x)))
            {
                return null;
            }
            double y = m_equation.GetY(x);
            // The computed y is also checked against the endpoints' Y extent, with the ends
            // included.
            if ((P1.Y < P2.Y && (P1.Y > y || P2.Y < y)) ||
                (P1.Y > P2.Y && (P1.Y < y || P2.Y > y)))
            {
                return null;
            }

            return new Point3D(x, y, 0);
        }

        /// <summary>
        /// Same extent checks as GetPointForX, applied in the opposite order.
        /// </summary>
        public override Point3D? GetPointForY(double y)
        {
            if ((P1.Y < P2.Y && (P1.Y > y || P2.Y < y)) ||
                (P1.Y > P2.Y && (P1.Y < y || P2.Y > y)))
            {
                return null;
            }
            double x = m_equation.GetX(y);

            if ((P1.X < P2.X && (P1.X > x || P2.X < x)) ||
                (P1.X > P2.X && (P1.X < x || P2.X > x)))
            {
                return null;
            }

            return new Point3D(x, y, 0);
        }

        public override bool IsPointOnLine(Point3D point)
        {
            bool isPointOnLine = base.IsPointOnLine(point);
            if (isPointOnLine && isParallelToX)
            {
                // Each half reads as "if the ends run this way, the point's X lies between them",
                // with the ends included. Example: for P1 (0, 3) and P2 (4, 3), the point (5, 3)
                // passes the base check but fails here.
                isPointOnLine &= ((!(P1.X < P2.X) || (!(P1.X > point.X) && !(P2.X < point.X))) &&
                                 (!(P1.X > P2.X) || (!(P1.X < point.X) && !(P2.X > point.X))));
            }
            else if (isPointOnLine && isParallelToY)
            {
                isPointOnLine &= ((!(P1.Y < P2.Y) || (!(P1.Y > point.Y) && !(P2.Y < point.Y))) &&
                                 (!(P1.Y > P2.Y) || (!(P1.Y < point.Y) && !(P2.Y > point.Y))));
            }

            return isPointOnLine;
        }
    }
}
