/*
 * Holds a plane curve as X and Y polynomial coefficient pairs, evaluates it, differentiates it,
 * and measures its arc length by integrating the derivative's magnitude with Simpson's rule.
 */
using System;
using System.Drawing;

namespace Talvovik.Common.Geometry
{
    public class PolynomialXY
    {
        public delegate float FuncDelegate(float x);

        /// <summary>
        /// Highest power first: the last entry is the constant term.
        /// </summary>
        public readonly PointF[] Coeff;

        // Constructor
        public PolynomialXY(params PointF[] coeff)
        {
            Coeff = coeff;
        }

        // get X,Y by time 
        public PointF GetPoint(float u)
        {

            // Walks from the constant term upward while cU holds u to the matching power. For X
            // coefficients 1, 2, 3 (u squared plus 2u plus 3), u = 2 gives 3 + 4 + 4 = 11.
            float cU = 1;
            float X = 0;
            float Y = 0;

            for (int i = Coeff.Length - 1; i >= 0; --i)
            {
                X += cU * Coeff[i].X;
                Y += cU * Coeff[i].Y;
                cU *= u;
            }

            return new PointF(X, Y);
        }

        // derivative for polynomial
        public PolynomialXY GetDerivative()
        {
            // initialize derivative function(2*a2*x + a1)
            PointF[] derivativeCoeff = new PointF[Coeff.Length - 1];
            // Entry i has power Length-1-i and is multiplied by it; the constant term is dropped,
            // so coefficients a, b, c become 2a, b.
            for (int i = 0; i < derivativeCoeff.Length; ++i)
            {
                float m = Coeff.Length - (i + 1);
                derivativeCoeff[i] = new PointF(Coeff[i].X * m, Coeff[i].Y * m);
            }

            return new PolynomialXY(derivativeCoeff);
        }

        // the length calculation for spline, from u1 to u2
        public float GetArcLength(float uStart, float uEnd, int numberOfSamples)
        {
            // Integrates the speed of the curve from uStart to uEnd over numberOfSamples Simpson
            // intervals.
            PolynomialXY derivative = GetDerivative();

            FuncDelegate del = new FuncDelegate(
                            delegate(float x)
                            {
                                return CalcLengthFunction(derivative, x);
                            });

            return CalcIntegralSimpsonRule(del, numberOfSamples, uStart, uEnd);
        }

        public static float CalcIntegralSimpsonRule(FuncDelegate f, int n, float a, float b)
        {
            //where n is the number of total intervals (subdivisions) of the integration period
            float h = Math.Abs(b - a) / n;

            // Samples are weighted 1, 4, 2, ..., 4, 1 and scaled by h/3. With n = 2, x squared
            // over 0 to 2 gives h = 1 and (0 + 4 + 4)/3, about 2.667, the exact value.
            float sum = f(a);   // area calculations by simpson's 1/3 rule

            // odd
            for (int i = 1; i < n; i += 2)
            {
                sum += 4 * f(a + i * h);
            }

            // even
            for (int i = 2; i < n - 1; i += 2)
            {
                sum += 2 * f(a + i * h);
            }

            sum += f(b);
            sum = (sum * h) / 3;
            return sum;
        }

        // magnitude of the derivative at u
        public float CalcLengthFunction(PolynomialXY derivative, float u)
        {
            PointF p = derivative.GetPoint(u);
            return (float)Math.Sqrt(p.X * p.X + p.Y * p.Y);
        }
    }
}
