/*
 * Evaluates points on a polynomial with 3D coefficients and on a uniform cubic B-spline.
 * UniformBSpline blends four consecutive control points with the B0–B3 weights, clamping indexes
 * so the curve starts on the first and ends on the last control point as t runs from 0 to
 * MaxParam.
 */
using System;

namespace Talvovik.Common.Geometry
{
    public class PolynomialXYZ
    {
        public readonly Point3D[] Coeff;
        public PolynomialXYZ(params Point3D[] coeff)
        {
            Coeff = coeff;
        }

        /// <summary>
        /// Coeff[0] is the highest power: for {a, b, c} the result is a*u² + b*u + c, with t
        /// holding u's power for each term as the loop walks back from the last coefficient.
        /// </summary>
        public Point3D GetPoint(float u)
        {
            double t = 1;
            double x = 0, y = 0, z = 0;
            for (int i = (Coeff.Length - 1); i >= 0; i--)
            {
                x = x + t * Coeff[i].X;
                y = y + t * Coeff[i].Y;
                z = z + t * Coeff[i].Z;
                t = t * u;
            }
            return new Point3D(x, y, z);
        }
    }
    public class UniformBSpline
    {
        public Point3D[] ControlPoints { get; set; }
        public int MaxParam
        {
            get { return ControlPoints.Length + 1; }
        }

        private int GetIndex(double t)
        {
            int i = (int)Math.Floor(t);
            i = Math.Min(Math.Max(0, i), ControlPoints.Length);
            return i;
        }

        public Point3D GetPoint(double t)
        {
            int i = 0; double u = 0;
            // Without this case t equal to MaxParam gives u 0 and keeps 1/6 weight on the
            // second-to-last point; here it returns exactly the last one. For 5 points, t 2.5
            // blends points 0–3 at u 0.5.
            if (t == MaxParam)
            {
                u = 1;
                i = GetIndex(t - 2);
            }
            else
            {
                i = GetIndex(t) - 2;
                u = t - Math.Floor(t);
            }

            return B0(u) * ControlPoints[Math.Min(Math.Max(i, 0), ControlPoints.Length - 1)]
                + B1(u) * ControlPoints[Math.Min(Math.Max(i + 1, 0), ControlPoints.Length - 1)]
                + B2(u) * ControlPoints[Math.Min(Math.Max(i + 2, 0), ControlPoints.Length - 1)]
                + B3(u) * ControlPoints[Math.Min(Math.Max(i + 3, 0), ControlPoints.Length - 1)];
        }

        private double B0(double t)
        {
            return (Math.Pow((1 - t), 3)) / 6d;
        }

        private double B1(double t)
        {
            return ((3 * Math.Pow(t, 3)) - (6 * Math.Pow(t, 2)) + 4) / 6d;
        }

        private double B2(double t)
        {
            return (-(3 * Math.Pow(t, 3)) + (3 * Math.Pow(t, 2)) + (3 * t) + 1) / 6d;
        }

        private double B3(double t)
        {
            return Math.Pow(t, 3) / 6d;
        }
    }
}
