using System;





namespace Talvovik.Common.Geometry
{
    /// <summary>
    /// This struct holds the intersection test results.
    /// </summary>
    public struct IntersectionResult
    {
        private bool m_intersected;
        private Point3D m_intersectionPoint;

        public IntersectionResult(bool intersected, Point3D intersectionPoint)
        {
            m_intersected = intersected;
            m_intersectionPoint = intersectionPoint;
        }


        /// <summary>
        /// Indicates if the lines have intersected.
        /// </summary>
        public bool Intersected
        {
            get { return m_intersected; }
            set { m_intersected = value; }
        }

        /// <summary>
        /// Gets the intersection point.
        /// </summary>
        public Point3D IntersectionPoint
        {
            get { return m_intersectionPoint; }
            set { m_intersectionPoint = value; }
        }
    }

    /// <summary>
    /// Implements utils to perform intersections between lines.
    /// </summary>
    public class LineIntersectionUtils
    {
        /// <summary>
        /// Builds a line through the point at x1 with slope -1/b, using a second point one unit to
        /// the right. The base Line lookup always returns a value here.
        /// </summary>
        public static Line GetPerpendicularToLineInX(Line line1, float x1)
        {
            Point3D p = line1.GetPointForX(x1).Value;
            float deltaX = 1;
            //equation for perpendicular line
            double m = -1 / line1.Equation.B;
            LineEquation perpendicularLineEquation = new LineEquation(p.Y - m * p.X, m);
            double x2 = x1 + deltaX;
            double y2 = perpendicularLineEquation.GetY(x2);
            return new Line(p, new Point3D(x2, y2, 0));
        }

        /// <summary>
        /// Returns +1 or -1 when c and d are on the same side of line ab, and 0 when they are on
        /// opposite sides or either point lies on ab.
        /// </summary>
        public static int IsIntersects(Point3D a, Point3D b, Point3D c, Point3D d)
        {
            // if result==0, then collinear. result>0, then clockwise order, result<0, then counterclockwise order.
            double ret1 = Area2(a, b, c);
            double ret2 = Area2(a, b, d);
            int sign1 = (int)(GeometryUtils.IsFloatsEqual(ret1, 0.0) ? 0 : (ret1 / Math.Abs(ret1)));
            int sign2 = (int)(GeometryUtils.IsFloatsEqual(ret2, 0.0) ? 0 : ret2 / Math.Abs(ret2));
            if (sign1 == 0 || sign2 == 0)
            {
                return 0; //One of the points is on the segment {a, b}
            }

            // Equal signs give that sign; different signs give 0.
            return (sign1 - sign2 == 0) ? sign1 : 0;
        }


        /// <summary>
        /// Twice the signed area of triangle abc, from the cross product. Example: (0,0), (1,0),
        /// (0,1) gives 1.
        /// </summary>
        private static double Area2(Point3D a, Point3D b, Point3D c)
        {
            return (b.X - a.X) * (c.Y - a.Y) - (c.X - a.X) * (b.Y - a.Y);
        }

        /// <summary>
        /// Calculates two lines intersection.
        /// </summary>
        /// <param name="line1">Line 1.</param>
        /// <param name="line2">Line 2.</param>
        /// <returns>The intersection result.</returns>
        public static IntersectionResult Intersect(Line line1, Line line2)
        {
            // Axis-aligned cases are handled first because the slope form cannot represent a
            // vertical line.
            IntersectionResult ret = new IntersectionResult(false, Point3D.Empty);
            if (line1.isParallelToX)
            {
                ret = IntersectWithY(line2, line1.P1.Y);
            }
            else if (line2.isParallelToX)
            {
                ret = IntersectWithY(line1, line2.P1.Y);
            }
            else if (line1.isParallelToY)
            {
                ret = IntersectWithX(line2, line1.P1.X);
            }
            else if (line2.isParallelToY)
            {
                ret = IntersectWithX(line1, line2.P1.X);
            }
            else
            {
                //y = a + bX 
                //y = c + dX
                //(a-c) / (d-b) = X
                //y = a + b*((a-c) / (d-b))

                double x = -(line1.Equation.A - line2.Equation.A) / (line1.Equation.B - line2.Equation.B);
                double y1 = line1.Equation.GetY(x);
                Point3D intersectionPoint = new Point3D(x, y1, 0);

                ret = new IntersectionResult(true, intersectionPoint);
            }

            // The candidate point must lie on both operands, which also applies segment extents
            // when either operand is a Segment.
            if (ret.Intersected)
            {
                ret.Intersected = line1.IsPointOnLine(ret.IntersectionPoint) && line2.IsPointOnLine(ret.IntersectionPoint);
            }

            return ret;
        }

        /// <summary>
        /// Intersects with the vertical line at x, then checks the point against line1's own
        /// extent.
        /// </summary>
        public static IntersectionResult IntersectWithX(Line line1, double x)
        {
            double y = line1.Equation.GetY(x);
            Point3D intersectionPoint = new Point3D(x, y, 0);
            return new IntersectionResult(line1.IsPointOnLine(intersectionPoint), intersectionPoint);
        }

        /// <summary>
        /// Intersects with the horizontal line at y; a horizontal line1 divides by a zero slope.
        /// </summary>
        public static IntersectionResult IntersectWithY(Line line1, double y)
        {
            // A vertical line1 has no slope form; its x is that of its points.
            double x = line1.isParallelToY ? line1.P1.X : line1.Equation.GetX(y);
            Point3D intersectionPoint = new Point3D(x, y, 0);
            return new IntersectionResult(line1.IsPointOnLine(intersectionPoint), intersectionPoint);
        }
    }
}
