using System;
using System.Drawing;




namespace Talvovik.Common.Geometry
{
    /// <summary>
    /// Represents a line class in a geometric projection coordinates.
    /// </summary>
    public class Line
    {
        /// <summary>
        /// Points are kept as given; the equation below is derived once and never refreshed.
        /// </summary>
        private Point3D m_p1;            //Line actually initialized by p1 and p2
        private Point3D m_p2;

        protected LineEquation m_equation;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="p1">Point1</param>
        /// <param name="p2">Point2</param>
        public Line(Point3D p1, Point3D p2)
        {
            m_p1 = p1;
            m_p2 = p2;
            this.m_equation = new LineEquation(p1, p2);
            // Exact comparison: a line is only flagged horizontal or vertical when the coordinates
            // match bit for bit.
            isParallelToX = (p1.Y == p2.Y);
            isParallelToY = (p1.X == p2.X);
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="p1">Point</param>
        /// <param name="angle">Angle of line from X axis</param>
        public Line(Point3D p1, double angle)
        {
            m_p2 = p1;
            // Takes the point where the line crosses x = 0 (x = 1 when p1 lies on x = 0), so that
            // point and p1 define it. For p1 = (2, 3) and 45 degrees, tan is 1 and the point is (0, 1).
            double x = p1.X == 0 ? 1 : 0;
            m_p1 = new Point3D(x, p1.Y - (float)Math.Tan(GeometryUtils.DegreesToRadians(angle)) * (p1.X - x), 0);
            this.m_equation = new LineEquation(m_p1, m_p2);
            isParallelToY = (m_p2.X == m_p1.X);
            isParallelToX = (m_p2.Y == m_p1.Y);
        }

        /// <summary>
        /// Returns a value on the infinite line for any x; derived segments return null outside
        /// their extent.
        /// </summary>
        public virtual Point3D? GetPointForX(double x)
        {
            return new Point3D(x, m_equation.GetY(x), 0);
        }

        public virtual Point3D? GetPointForY(double y)
        {
            return new Point3D(m_equation.GetX(y), y, 0);
        }

        public virtual bool IsPointOnLine(Point3D point)
        {
            // Horizontal and vertical lines are tested on one coordinate only, with a 0.01
            // tolerance, since the slope form cannot describe a vertical line.
            if (isParallelToX)
            {
                return GeometryUtils.IsFloatsEqual(m_p1.Y, point.Y, 0.01);
            }
            if (isParallelToY)
            {
                return GeometryUtils.IsFloatsEqual(m_p1.X, point.X, 0.01);
            }

            // A point lies on the line when looking it up by X and by Y both give the same point
            // within 0.01.
            var XPoint = GetPointForX(point.X);
            var YPoint = GetPointForY(point.Y);

            if (!XPoint.HasValue || !YPoint.HasValue)
            {
                return false;
            }

            if (!GeometryUtils.IsFloatsEqual(XPoint.Value.X, YPoint.Value.X, 0.01) ||
                !GeometryUtils.IsFloatsEqual(XPoint.Value.Y, YPoint.Value.Y, 0.01))
                return false;

            return true;
        }

        /// <summary>
        /// Return true if the line is parallel to X.
        /// </summary>
        public bool isParallelToX { get; protected set; }

        /// <summary>
        /// Return true if the line is parallel to Y.
        /// </summary>
        public bool isParallelToY { get; protected set; }

        /// <summary>
        /// Gets one of a set of points defining this line.
        /// </summary>
        public Point3D P1
        {
            get { return m_p1; }
        }

        /// <summary>
        /// Gets one of a set of points defining this line.
        /// </summary>
        public Point3D P2
        {
            get { return m_p2; }
        }

        /// <summary>
        /// Gets the line equation.
        /// </summary>
        public LineEquation Equation
        {
            get { return m_equation; }
        }
    }
}
