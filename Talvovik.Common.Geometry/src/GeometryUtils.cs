/*
 * Collects stand-alone numeric and geometric helpers whose only shared state is two tolerance
 * constants. They build rounded-rectangle and capsule outlines, compare floats and rectangles
 * within a tolerance, manipulate double matrices and generic 2D arrays, and convert angles and
 * units. They also fit a least-squares line or a parabola vertex. CalcAvgStd calls CalcSums, which
 * calls CalcAverage once per point, so a single pass fills the optional distances array and the
 * sums behind the mean and sample standard deviation.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Talvovik.Common.Geometry
{
    public class GeometryUtils
    {
        /// <summary>
        /// Absolute tolerances of 0.001 used by the two-argument IsFloatsEqual overloads; the test
        /// is inclusive, so 1.0005 and 1.0 are equal while 1.002 and 1.0 are not.
        /// </summary>
        public const double DOUBLE_EPSILON = 1E-3;
        public const float FLOAT_EPSILON = 1E-3f;

        /// <summary>
        /// A non-positive radius gives a plain closed rectangle, and a radius of at least half the
        /// shorter side gives a capsule. For a 100 by 40 rectangle, radius 20 or more gives the
        /// capsule, while radius 10 gives four corner arcs of diameter 20.
        /// </summary>
        public static GraphicsPath GetRoundedRect(RectangleF baseRect, float radius)
        {
            if (radius <= 0.0F)
            {
                GraphicsPath zeroRect = new GraphicsPath();
                zeroRect.AddRectangle(baseRect);
                zeroRect.CloseFigure();

                return zeroRect;
            }

            if (radius >= (Math.Min(baseRect.Width, baseRect.Height) / 2.0))
                return GetCapsule(baseRect);
            float diameter = radius * 2.0F;
            SizeF sizeF = new SizeF(diameter, diameter);
            RectangleF corner = new RectangleF(baseRect.Location, sizeF);
            GraphicsPath path = new GraphicsPath();

            // The corner box moves clockwise from top-left to top-right, bottom-right and
            // bottom-left, each move building on the previous one. AddArc joins consecutive arcs
            // with straight lines, which form the rectangle's straight edges.
            path.AddArc(corner, 180, 90);
            corner.X = baseRect.Right - diameter;
            path.AddArc(corner, 270, 90);
            corner.Y = baseRect.Bottom - diameter;
            path.AddArc(corner, 0, 90);
            corner.X = baseRect.Left;
            path.AddArc(corner, 90, 90);
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// Puts half circles with a diameter equal to the shorter side at both ends of the longer
        /// side, and a square gives a circle. If building the arcs throws, an ellipse filling the
        /// rectangle is added to the path, and the figure is closed in every case.
        /// </summary>
        private static GraphicsPath GetCapsule(RectangleF baseRect)
        {
            float diameter;
            RectangleF arc;
            GraphicsPath path = new GraphicsPath();
            try
            {
                if (baseRect.Width > baseRect.Height)
                {
                    // Horizontal capsule 
                    diameter = baseRect.Height;
                    SizeF sizeF = new SizeF(diameter, diameter);
                    arc = new RectangleF(baseRect.Location, sizeF);
                    path.AddArc(arc, 90, 180);
                    arc.X = baseRect.Right - diameter;
                    path.AddArc(arc, 270, 180);
                }
                else if (baseRect.Width < baseRect.Height)
                {
                    //Vertical capsule 
                    diameter = baseRect.Width;
                    SizeF sizeF = new SizeF(diameter, diameter);
                    arc = new RectangleF(baseRect.Location, sizeF);
                    path.AddArc(arc, 180, 180);
                    arc.Y = baseRect.Bottom - diameter;
                    path.AddArc(arc, 0, 180);
                }
                else
                {
                    path.AddEllipse(baseRect);
                }
            }
            catch (Exception)
            {
                path.AddEllipse(baseRect);
            }
            finally
            {
                path.CloseFigure();
            }

            return path;
        }

        /// <summary>
        /// returns true if value is infinity or NaN
        /// </summary>
        public static bool IsInfinity(float val)
        {
            return float.IsInfinity(val) || float.IsNaN(val);
        }
        /// <summary>
        /// returns true if value is infinity or NaN
        /// </summary>
        public static bool IsInfinity(double val)
        {
            return double.IsInfinity(val) || double.IsNaN(val);
        }


        /// <summary>
        /// Retunrs identity matirx with size equal to matrixSize X matrixSize, namely 1-es in diagonal
        /// and 0 - s everywhere else
        /// </summary>
        public static double[,] GetIdentityMatrix(int matrixSize)
        {
            // New arrays are zero-filled, so only the diagonal needs setting; size 0 gives an
            // empty array.
            double[,] res = new double[matrixSize, matrixSize];
            for (int i = 0; i < matrixSize; i++)
            {
                res[i, i] = 1;
            }

            return res;
        }

        /// <summary>
        /// Multiples 2 metrics
        /// </summary>
        public static double[,] MultiplyMatrix(double[,] m1, double[,] m2)
        {
            // Computes m2 * m1, with m2 on the left.
            int rows = m2.GetLength(0);
            // m2's column count must match m1's row count, which the inner loop runs over; m2 of
            // 2x3 times m1 of 3x4 gives 2x4.
            int cols = m1.GetLength(1);
            double[,] res = new double[rows, cols];

            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    res[i, j] = 0;

                    for (int k = 0; k < m1.GetLength(0); k++)
                        res[i, j] += m2[i, k] * m1[k, j];
                }
            }

            return res;
        }

        public static T[,] Transpose<T>(T[,] mat)
        {
            int m = mat.GetLength(0);
            int n = mat.GetLength(1);
            T[,] transposed = new T[n,m];

            for (int i = 0; i < m; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    transposed[j, i] = mat[i, j];
                }
            }

            return transposed;
        }

        /// <summary>
        /// Reverses row order in place by swapping row i with row m-1-i; with 5 rows, rows 0 and 4
        /// swap, rows 1 and 3 swap, and row 2 stays.
        /// </summary>
        public static void HorizontalReflection<T>(T[,] mat)
        {
            int m = mat.GetLength(0);
            int n = mat.GetLength(1);
            T temp = default(T);
            for (int i = 0; i < m/2; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    temp = mat[i, j];
                    mat[i, j] = mat[m - (i + 1), j];
                    mat[m - (i + 1), j] = temp;
                }
            }
        }

        /// <summary>
        /// Same swap scheme applied to columns: column i trades with column n-1-i.
        /// </summary>
        public static void VerticalReflection<T>(T[,] mat)
        {
            int m = mat.GetLength(0);
            int n = mat.GetLength(1);
            T temp = default(T);
            for (int i = 0; i < n / 2; i++)
            {
                for (int j = 0; j < m; j++)
                {
                    temp = mat[j, i];
                    mat[j, i] = mat[j, n - (i + 1)];
                    mat[j, n - (i + 1)] = temp;
                }
            }
        }

        public static double DegreesToRadians(double angle)
        {
            return Math.PI * angle / 180.0;
        }

        public static double RadiansToDegrees(double angle)
        {
            return angle * 180 / Math.PI;
        }

        public static bool IsFloatsEqual(double a, double b)
        {
            return Math.Abs(a - b) <= DOUBLE_EPSILON;
        }

        public static bool IsFloatsEqual(float a, float b)
        {
            return Math.Abs(a - b) <= FLOAT_EPSILON;
        }

        public static bool IsFloatsEqual(float a, float b, float eps)
        {
            return Math.Abs(a - b) <= eps;
        }

        /// <summary>
        /// Rounds the millimetre value before scaling, so 1.23456 with approximity 2 becomes 1.23
        /// and then 1230; Math.Round here rounds exact halves to even.
        /// </summary>
        public static float MillimetersToMicrons(double value, int approximity)
        {
            return (float)(Math.Round(value, approximity) * 1000);
        }

        /// <summary>
        /// Divides first and then rounds the millimetre result, so 1234.5 microns with approximity
        /// 2 gives 1.2345 and then 1.23.
        /// </summary>
        public static float MicronsToMillimeters(double value, int approximity)
        {
            return (float)Math.Round(value / 1000, approximity);
        }

        /// <summary>
        /// Grows the first rectangle to cover each later one; an empty array makes rectList[0]
        /// throw IndexOutOfRangeException.
        /// </summary>
        public static RectangleF GetBoundingRectangle(params RectangleF[] rectList)
        {
            RectangleF res = rectList[0];
            for (int i = 1; i < rectList.Length; i++)
            {
                RectangleF rect = rectList[i];
                float left = Math.Min(res.X, rect.X);
                float right = Math.Max(res.X + res.Width, rect.X + rect.Width);
                float top = Math.Min(res.Y, rect.Y);
                float bottom = Math.Max(res.Y + res.Height, rect.Y + rect.Height);
                res = new RectangleF(left, top, right - left, bottom - top);
            }
            return res;
        }

        /// <summary>
        /// Takes the extreme coordinates, then Inflate adds width on every side, so each dimension
        /// grows by twice width. Points (0, 0) and (10, 5) with width 2 give X -2, Y -2, width 14
        /// and height 9.
        /// </summary>
        public static RectangleF GetBoundingRectangle(PointF[] points, float width)
        {
            float left = float.MaxValue;
            float right = float.MinValue;
            float top = float.MaxValue;
            float bottom = float.MinValue;

            for (int i = 0; i < points.Length; i++)
            {
                PointF point = points[i];

                if (left > point.X)
                    left = point.X;

                if (right < point.X)
                    right = point.X;

                if (top > point.Y)
                    top = point.Y;

                if (bottom < point.Y)
                    bottom = point.Y;
            }

            RectangleF retRect = RectangleF.FromLTRB(left, top, right, bottom);
            retRect.Inflate(width, width);
            return retRect;
        }

        public static bool IsFloatsEqual(double a, double b, double eps)
        {
            return Math.Abs(a - b) <= eps;
        }

        /// <summary>
        /// Left, Right, Top and Bottom are floats, so every edge is compared with the float
        /// overload and FLOAT_EPSILON.
        /// </summary>
        public static bool IsFloatRectanglesEqual(RectangleF a, RectangleF b)
        {
            return IsFloatsEqual(a.Left, b.Left) && IsFloatsEqual(a.Right, b.Right) &&
                   IsFloatsEqual(a.Top, b.Top) && IsFloatsEqual(a.Bottom, b.Bottom);
        }

        public static double Square(double x)
        {
            return x * x;
        }

        public static float SquareDistanceBetweenTwoPoints(PointF a, PointF b)
        {
            float dx = a.X - b.X;
            float dy = a.Y - b.Y;
            return dx * dx + dy * dy;
        }

        public static double SquareDistanceBetweenTwoPoints(Point3D a, Point3D b)
        {
            return Math.Pow(a.X - b.X, 2) + Math.Pow(a.Y - b.Y, 2) + Math.Pow(a.Z - b.Z, 2);
        }

        public static double DistanceBetweenTwoPoints(PointF a, PointF b)
        {
            return Math.Sqrt(SquareDistanceBetweenTwoPoints(a, b));
        }

        /// <summary>
        /// Orders by Z alone; points with equal Z compare as 0 whatever their X and Y.
        /// </summary>
        public static int ComparePoint3D(Point3D first, Point3D second)
        {
            int compareResult = 0;
            if (first.Z > second.Z)
                compareResult = 1;
            else if (first.Z < second.Z)
                compareResult = -1;
            else compareResult = 0;
            return compareResult;
        }

        public static double DistanceBetweenTwoPoints(Point3D a, Point3D b)
        {
            return Math.Sqrt(SquareDistanceBetweenTwoPoints(a, b));
        }

        public static RectangleF ChangeRectangle(RectangleF original, PointF positive, PointF negative, PointF shift)
        {
            return new RectangleF(original.X - negative.X + shift.X, original.Y - positive.Y + shift.Y,
                original.Width + negative.X, original.Height + negative.Y);
        }

        /// <summary>
        /// Fits y = a*x + b by least squares and sets r to the correlation coefficient. It returns
        /// false with all outputs zero for fewer than two points or when all X values are equal.
        /// For (0,1), (1,3), (2,5): sxx = 2, sxy = 4 and syy = 8, so a = 2, b = 1 and r = 1.
        /// </summary>
        public static bool LinearRegression(PointF[] points, out double a, out double b, out double r)
        {
            double sumX = 0.0, sumY = 0.0,
                sumXX = 0.0, sumYY = 0.0, sumXY = 0.0;

            b = 0.0;
            a = 0.0;
            r = 0.0;

            int count = points.Length;
            //    The number of points must be at least 2    
            if (count < 2)
            {
                return false;
            }

            //    For each point, accumulate sums    
            for (int i = 0; i < count; i++)
            {
                double x = points[i].X;
                double y = points[i].Y;

                sumX += x;
                sumY += y;

                sumXX += x * x;
                sumYY += y * y;
                sumXY += x * y;
            }

            //    Compute intermediate values    
            double sxx = sumXX - sumX * sumX / count;
            double syy = sumYY - sumY * sumY / count;
            double sxy = sumXY - sumX * sumY / count;

            //   Vertical line?    
            if (Math.Abs(sxx) == 0.0)
            {
                return false;
            }

            //    Compute results    
            a = sxy / sxx;
            b = sumY / count - a * sumX / count;

            // When all Y values are equal, r would be 0 over 0, so it is set to 1 for the exact
            // horizontal fit.
            if (Math.Abs(syy) == 0.0)
                r = 1.0;
            else
                r = sxy / Math.Sqrt(sxx * syy);

            return true;
        }

        /// <summary>
        /// Shifts the frame so p1 is the origin, making C zero, then solves A and B from the other
        /// two points and returns the vertex x = -B/(2A), shifted back. For p1 (0,0), p2 (1,1), p3
        /// (2,0) this gives A = -1, B = 2 and vertex (1,1). The vertex is a peak when A is
        /// negative, and the three X values must differ to avoid division by zero.
        /// </summary>
        public static PointF PorabolaFindMax(PointF p1, PointF p2, PointF p3)
        {
            PointF VectN1 = new PointF(p2.X - p1.X, p2.Y - p1.Y);
            PointF VectN2 = new PointF(p3.X - p1.X, p3.Y - p1.Y);

            // y = A x^2 + B x + C
            // y1 = A x1^2 + B x1

            double slope1 = VectN1.Y / VectN1.X;
            // Substituting B = slope1 - A*x1 into the second point's equation leaves A*x2*(x2 -
            // x1) = y2 - slope1*x2.
            double numeratorA = VectN2.Y - slope1 * VectN2.X;
            double denominatorA = VectN2.X * (VectN2.X - VectN1.X);
            double A = numeratorA / denominatorA;
            double B = slope1 - A * VectN1.X;
            double x0 = -B / (2 * A);
            double y0 = A * x0 * x0 + B * x0;

            return new PointF((float)(x0 + p1.X), (float)(y0 + p1.Y));
        }

        /// <summary>
        /// Calculate average of distances around each point. 
        /// First calculate averages in points for each point
        /// Resulted averages are returned to distances
        /// </summary>
        /// <param name="halfPointsNum">this number of points will be before and after point </param>
        public static double CalcAvgStd(Point3D[] points, double[] distances, int halfPointsNum, out double std)
        {
            // distances may be null; when it is given, it receives each point's neighbourhood
            // average and must be at least as long as points.
            double sum = 0.0;
            double sum2 = 0.0;
            CalcSums(points, ref sum, ref sum2, halfPointsNum, distances);

            return CalcAvgStd(sum, sum2, points.Length, out std);
        }

        /// <summary>
        /// returns avg and sets std
        /// </summary>
        public static double CalcAvgStd(double sum, double sum2, int count, out double std)
        {
            // Sample variance with count - 1 in the divisor. For values 2, 4 and 6, sum is 12 and
            // sum2 is 56, so dispersion = (56 - 48) / 2 = 4, std = 2 and the mean is 4.
            double dispersion = (sum2 - sum * sum / count) / (count - 1);
            std = Math.Sqrt(dispersion);

            return sum / count;
        }

        public static void CalcSums(Point3D[] points, ref double sum, ref double sum2, int halfPointsNum, double[] distances)
        {
            for (int i = 0; i < points.Length; i++)
            {
                double distance = CalcAverage(points, i, halfPointsNum);
                sum += distance;
                sum2 += distance * distance;

                if (distances != null)
                {
                    distances[i] = distance;
                }
            }
        }

        /// <summary>
        /// The point itself lies in the window but adds a zero distance, so dividing by count - 1
        /// averages over the neighbours only. At index 0 with half 2, indices 0 to 2 are summed and
        /// divided by 2.
        /// </summary>
        public static double CalcAverage(Point3D[] points, int index, int halfPointsNum)
        {
            int start = Math.Max(index - halfPointsNum, 0);
            // end is exclusive, so the window holds halfPointsNum points before and after index.
            // For example, index 5 with half 2 covers indices 3 to 7.
            int end = Math.Min(points.Length, index + halfPointsNum + 1);

            int count = end - start;
            double averageOfDist = 0;
            Point3D p1 = points[index];
            for (; start < end; start++)
            {
                Point3D p2 = points[start];

                double squareDist = Math.Pow(p1.X - p2.X, 2) + Math.Pow(p1.Y - p2.Y, 2) + Math.Pow(p1.Z - p2.Z, 2);
                averageOfDist += Math.Sqrt(squareDist);
            }
            averageOfDist /= count - 1.0;
            return averageOfDist;
        }

        /// <summary>
        /// Compares against a 4x4 identity using exact equality, so the input may be at most 4x4,
        /// and a smaller one is checked against the identity's top-left block. The break leaves
        /// only the inner loop, but a false result is never reset.
        /// </summary>
        public static bool IsIdentiyMatrix(double[,] transformation)
        {
            var idt = GetIdentityMatrix(4);

            bool isIdt = true;
            for (int i = 0; i <= transformation.GetUpperBound(0); i++)
            {
                for (int j = 0; j <= transformation.GetUpperBound(1); j++)
                {
                    if (transformation[i, j] != idt[i, j])
                    {
                        isIdt = false;
                        break;
                    }
                }
            }
            return isIdt;
        }
    }
}
