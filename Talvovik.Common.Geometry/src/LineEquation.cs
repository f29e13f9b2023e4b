using System.Drawing;

namespace Talvovik.Common.Geometry
{
    /// <summary>
    /// Represents a line equation in a geometric projection coordinates.
    /// </summary>
    public class LineEquation
    {
        private double m_a;
        private double m_b;

        /// <summary>
        /// CTOR - Copies another line equation.
        /// </summary>
        /// <param name="equation"></param>
        public LineEquation(LineEquation equation)
        {
            m_a = equation.A;
            m_b = equation.B;
        }

        /// <summary>
        /// CTOR - Gets an equation structure of line defined by its coefficients.
        /// </summary>
        /// <param name="a">The A coefficient.</param>
        /// <param name="b">The B coefficient.</param>
        public LineEquation(double a, double b)
        {
            m_a = a;
            m_b = b;
        }

        /// <summary>
        /// CTOR - Gets an equation structure of line defined by 2 points.
        /// </summary>
        /// <param name="p1">Point 1.</param>
        /// <param name="p2">Point 2.</param>
        public LineEquation(Point3D p1, Point3D p2)
        {
            this.InitEquation(p1, p2);
        }

        /// <summary>
        /// Slope form y = a + b x. Vertical or coincident points divide by zero and give an
        /// infinite or NaN slope.
        /// </summary>
        private void InitEquation(Point3D p1, Point3D p2)
        {
            //distance between points must be > 0
            m_b = (p1.Y - p2.Y) / (p1.X - p2.X);
            // Example: p1 = (1, 3), p2 = (3, 7) gives b = 2 and a = 1.
            m_a = p1.Y - m_b * p1.X;
        }

        public override string ToString()
        {
            return "y = " + m_a + " + " + m_b + " * x";
        }

        /// <summary>
        /// Gets the Y for a given X.
        /// </summary>
        /// <param name="x">X value</param>
        /// <returns>Y value</returns>
        public double GetY(double x)
        {
            return (m_a + m_b * x);
        }

        /// <summary>
        /// Gets the X for a given Y.
        /// </summary>
        /// <param name="y"></param>
        /// <returns></returns>
        public double GetX(double y)
        {
            // A horizontal line has b = 0, so this gives an infinity or NaN.
            return ((y - m_a) / m_b);
        }

        /// <summary>
        /// Gets the A in the equation "Y = a + b * X"
        /// </summary>
        public double A
        {
            get { return m_a; }
        }

        /// <summary>
        /// Gets the B in the equation "Y = a + b * X"
        /// </summary>
        public double B
        {
            get { return m_b; }
        }
    }
}
