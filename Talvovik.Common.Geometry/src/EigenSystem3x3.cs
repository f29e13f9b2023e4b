/*
 * Computes the eigenvalues and an orthonormal set of eigenvectors of a symmetric 3x3 matrix.
 * CalcValuesAndVectors scales the matrix by its largest entry and gets the roots of the
 * characteristic cubic from ComputeRoots in ascending order. For each root, PositiveRank checks
 * whether the matrix minus that root times the identity is zero, and if any is, the identity basis
 * is returned. Otherwise the root whose shifted matrix has the largest entry supplies a row, and
 * ComputeVectors solves each eigenvector in a plane built by GenerateComplementBasis. Eigenvalues
 * are scaled back before returning, and vector k pairs with eigenvalue k.
 */
using System;
using System.Linq;

namespace Talvovik.Common.Geometry
{
    public class EigenSystem3x3
    {
        // The algorithm is derived from a published method for eigensystems of symmetric 3x3 matrices

        private static Point3D[] s_rowIdx = new Point3D[] { new Point3D(1, 2, 0), new Point3D(2, 0, 1), new Point3D(0, 1, 2) };
        private static double s_inv3 = 1.0 / 3.0;
        private static double s_root3 = Math.Sqrt(3.0);

        /// <summary>
        /// Only the upper triangle is read, so the matrix is taken as symmetric. c0 is the
        /// determinant, c1 the sum of the three principal 2x2 minors and c2 the trace; these are
        /// the coefficients of the characteristic cubic, which is solved in trigonometric form.
        /// </summary>
        public static double[] ComputeRoots(Matrix3x3 m)
        //https://en.wikipedia.org/wiki/Eigenvalue_algorithm#3.C3.973_matrices
        {
            double[] res = new double[3];

            double a00 = m[0, 0];
            double a01 = m[0, 1];
            double a02 = m[0, 2];
            double a11 = m[1, 1];
            double a12 = m[1, 2];
            double a22 = m[2, 2];
            double c0 = a00 * a11 * a22 + 2 * a01 * a02 * a12 - a00 * a12 * a12 - a11 * a02 * a02 - a22 * a01 * a01;
            double c1 = a00 * a11 - a01 * a01 + a00 * a22 - a02 * a02 + a11 * a22 - a12 * a12;
            double c2 = a00 + a11 + a22;

            #region - article formula -
            double c2Div3 = c2 * s_inv3;
            double q = (c1 - c2 * c2Div3) * s_inv3;
            // Three real roots require q and th to be at most zero; rounding can push either
            // slightly above zero, so both are clamped to keep the square roots below real.
            if (q > 0)    
                q = 0;
            double r = 0.5 * (c0 + c2Div3 * (2 * c2Div3 * c2Div3 - c1));
            double th = r * r + q * q * q;
            if (th > 0)
            {
                th = 0;
            }
            double sqrt_NEG_Q = Math.Sqrt(-q);
            double ang = Math.Atan2(Math.Sqrt(-th), r) * s_inv3;
            double cosAng = Math.Cos(ang);
            double sinAng = Math.Sin(ang);
            // Worked case diag(1, 2, 3): c2 = 6, c1 = 11 and c0 = 6, so q = -1/3, r = 0, th =
            // -1/27 and the angle is pi/6, giving root0 = 3, root1 = 1 and root2 = 2.
            double root0 = c2 * s_inv3 + 2.0 * sqrt_NEG_Q * cosAng;
            double root1 = c2 * s_inv3 - sqrt_NEG_Q * (cosAng + s_root3 * sinAng);
            double root2 = c2 * s_inv3 - sqrt_NEG_Q * (cosAng - s_root3 * sinAng);
            // Sorts ascending: root0 and root1 are ordered first, then root2 is inserted. For
            // diag(1, 2, 3) the result is 1, 2, 3.
            if (root1 >= root0)
            {
                res[0] = root0;
                res[1] = root1;
            }
            else
            {
                res[0] = root1;
                res[1] = root0;
            }
            if (root2 >= res[1])
            {
                res[2] = root2;
            }
            else
            {
                res[2] = res[1];
                if (root2 >= res[0])
                {
                    res[1] = root2;
                }
                else
                {
                    res[1] = res[0];
                    res[0] = root2;
                }
            }
            #endregion

            return res;
        }

        /// <summary>
        /// Divides by the Euclidean length; its caller passes a row holding an entry of at least
        /// double.Epsilon, so the length is not zero.
        /// </summary>
        public static Point3D NormalizeVector(Point3D p)
        {
            double length = GeometryUtils.DistanceBetweenTwoPoints(p, Point3D.Empty);
            p /= length;
            return p;
        }

        /// <summary>
        /// Scans the upper triangle, diagonal included, for the entry of largest absolute value and
        /// records that value and its whole row at slot idx. It returns false only when no entry
        /// reaches double.Epsilon, the smallest positive double, which means the matrix is zero.
        /// </summary>
        private static bool PositiveRank(Matrix3x3 m, ref double[] maxEntries, ref Point3D[] maxRows, int idx)
        //m is a 3x3 symmetric matrix, maxEntries is a 3-tuple of the absolute value of the largest entry in the matrix
        //maxsRows is a tuple of vectors, each corresponding to a row in the matrix which has the max entry
        {
            double maxval = -1.0;
            int row, maxRow = -1;
            for (row = 0; row < 3; row++)
            {
                for (int col = row; col < 3; col++)
                {
                    double abs = Math.Abs(m[row, col]);
                    if (abs > maxval)
                    {
                        maxval = abs;
                        maxRow = row;
                    }
                }
            }
            maxEntries[idx] = maxval;
            maxRows[idx] = m.GetRow(maxRow);

            return maxval >= double.Epsilon;
        }

        /// <summary>
        /// For a unit w this builds a unit u perpendicular to it with one zero component, and v = w
        /// x u, so u, v and w are orthonormal. Branching on the larger of |w.X| and |w.Y| keeps the
        /// squared length being inverted at least one half.
        /// </summary>
        private static void GenerateComplementBasis(Point3D w, out Point3D u, out Point3D v)
        {
            u = Point3D.Empty;
            v = Point3D.Empty;
            double inv;
            if (Math.Abs(w.X) >= Math.Abs(w.Y))
            {
                inv = InvSqrt(w.X * w.X + w.Z * w.Z);
                u.X = -w.Z * inv;
                u.Y = 0.0;
                u.Z = w.X * inv;
                v.X = w.Y * u.Z;
                v.Y = w.Z * u.X - w.X * u.Z;
                v.Z = -w.Y * u.X;
            }
            else
            {
                inv = InvSqrt(w.Y * w.Y + w.Z * w.Z);
                u.X = 0.0;
                u.Y = w.Z * inv;
                u.Z = -w.Y * inv;
                v.X = w.Y * u.Z - w.Z * u.Y;
                v.Y = -w.X * u.Z;
                v.Z = w.X * u.Y;
            }
        }

        private static double Dot(Point3D p, Point3D l)
        {
            return p.X * l.X + p.Y * l.Y + p.Z * l.Z;
        }

        private static Point3D Cross(Point3D p, Point3D l)
        {
            return new Point3D(p.Y * l.Z - l.Y * p.Z,
                p.Z * l.X - l.Z * p.X,
                p.X * l.Y - l.X * p.Y);
        }

        /// <summary>
        /// At the call site i2 equals the index of the row's eigenvalue, and u2 is perpendicular to
        /// that eigenvector, so the eigenvector lies in the plane of u0 and u1. It is solved there
        /// from a 2x2 system. The eigenvector for i0 is then found the same way in a plane
        /// perpendicular to the first, and the cross product of the two gives the last.
        /// </summary>
        private static Point3D[] ComputeVectors(Matrix3x3 m, double[] eigenVals, Point3D u2, int i0, int i1, int i2)
        //i0, i1, and i2 are a cyclic permutation of 0, 1, and 2, respectively
        {

            Point3D u0, u1;
            GenerateComplementBasis(u2, out u0, out u1);
            Point3D[] res = new Point3D[3];

            Point3D mTimesU = m * u0;
            // The diagonal terms are the eigenvalue minus the matrix restricted to the plane of u0
            // and u1, and the middle term is the restricted off-diagonal entry.
            double[] entries0 = { eigenVals[i2] - Dot(u0, mTimesU),
                                Dot(u1, mTimesU),
                                eigenVals[i2] - Dot(u1, m * u1) };
            double absEntry0, invLength,
            maxAbsEntry0 = Math.Abs(entries0[0]), cofIndex0 = 0;
            absEntry0 = Math.Abs(entries0[1]);
            // cofIndex0 stays 0 when entry 0 or 1 is largest, choosing the pair (0, 1); it becomes
            // 1 only when entry 2 beats both, choosing (2, 1). Using the pair with the largest
            // entry keeps the normalizing length away from zero.
            if (absEntry0 > maxAbsEntry0)
            {
                maxAbsEntry0 = absEntry0;
            }
            absEntry0 = Math.Abs(entries0[2]);
            if (absEntry0 > maxAbsEntry0)
            {
                maxAbsEntry0 = absEntry0;
                cofIndex0 = 1;
            }

            // If every entry is below double.Epsilon, the restricted block is a multiple of the
            // identity, so any vector in the plane is an eigenvector and a plane basis vector is
            // used directly.
            if (maxAbsEntry0 >= double.Epsilon)
            {
                if (cofIndex0 == 0)
                {
                    invLength = InvSqrt(entries0[0] * entries0[0] + entries0[1] * entries0[1]);
                    entries0[0] *= invLength;
                    entries0[1] *= invLength;
                    res[i2] = u0 * entries0[1] + u1 * entries0[0];
                }
                else
                {
                    invLength = InvSqrt(entries0[2] * entries0[2] + entries0[1] * entries0[1]);
                    entries0[2] *= invLength;
                    entries0[1] *= invLength;
                    res[i2] = u0 * entries0[2] + u1 * entries0[1];
                }
            }
            else
            {
                if (cofIndex0 == 0)
                {
                    res[i2] = u1;
                }
                else
                {
                    res[i2] = u0;
                }
            }

            // u3 is perpendicular to both u2 and the first eigenvector, so the plane of u2 and u3
            // is perpendicular to that eigenvector and contains the one for i0.
            Point3D u3 = Cross(u2, res[i2]);
            mTimesU = m * u2;
            double[] entries1 = { eigenVals[i0] - Dot(u2, mTimesU),
                              Dot(u3, mTimesU),
                              eigenVals[i0] - Dot(u3, m * u3) };
            double maxAbsEntry1 = Math.Abs(entries1[0]), cofIndex1 = 0;
            double absEntry1;
            absEntry1 = Math.Abs(entries1[1]);
            if (absEntry1 > maxAbsEntry1)
            {
                maxAbsEntry1 = absEntry1;
            }
            absEntry1 = Math.Abs(entries1[2]);
            if (absEntry1 > maxAbsEntry1)
            {
                maxAbsEntry1 = absEntry1;
                cofIndex1 = 1;
            }

            if (maxAbsEntry1 >= double.Epsilon)
            {
                if (cofIndex1 == 0)
                {
                    invLength = InvSqrt(entries1[0] * entries1[0] + entries1[1] * entries1[1]);
                    entries1[0] *= invLength;
                    entries1[1] *= invLength;
                    res[i0] = u2 * entries1[1] + u3 * entries1[0];
                }
                else
                {
                    invLength = InvSqrt(entries1[2] * entries1[2] + entries1[1] * entries1[1]);
                    entries1[2] *= invLength;
                    entries1[1] *= invLength;
                    res[i0] = u2 * entries1[2] + u3 * entries1[1];
                }
            }
            else
            {
                if (cofIndex1 == 0)
                {
                    res[i0] = u3;
                }
                else
                {
                    res[i0] = u2;
                }
            }

            res[i1] = Cross(res[i2], res[i0]);
            return res;
        }

        /// <summary>
        /// Returns zero instead of infinity for a zero argument, so normalizing a zero pair yields
        /// a zero vector.
        /// </summary>
        private static double InvSqrt(double p)
        {
            double root = 0;
            if (p != 0)
            {
                root = 1.0/Math.Sqrt(p);
            }

            return root;
        }

        /// <summary>
        /// Scaling by the largest entry keeps the cubic coefficients near unit size and avoids
        /// overflow. The eigenvalues are scaled back afterwards.
        /// </summary>
        public static Point3D[] CalcValuesAndVectors(Matrix3x3 m, ref double[] eigenVals)
        {
            // If the matrix minus an eigenvalue times the identity is zero, the matrix is a
            // multiple of the identity, and every vector, including these axes, is an eigenvector.
            Point3D[] res = new Point3D[3]{new Point3D(1.0, 0.0, 0.0), new Point3D(0.0, 1.0, 0.0), new Point3D(0.0, 0.0, 1.0)};
            
            double maxAbsElement = m.GetMaxEntry();
            var normalizedMatrix = m.Clone(1.0/maxAbsElement);

            eigenVals = ComputeRoots(normalizedMatrix);

            double[] maxEntry = { 0, 0, 0 };
            Point3D[] maxRow = new Point3D[3];
            // Each test subtracts the eigenvalue from a fresh copy, so every check starts from the
            // scaled matrix.
            for (int i = 0; i < 3; i++)
            {
                Matrix3x3 rowReducedMat = normalizedMatrix.Clone();
                rowReducedMat[0, 0] -= eigenVals[i];
                rowReducedMat[1, 1] -= eigenVals[i];
                rowReducedMat[2, 2] -= eigenVals[i];
                if (!PositiveRank(rowReducedMat, ref maxEntry, ref maxRow, i))
                {
                    for (int j = 0; j < 3; j++)
                    {
                        eigenVals[j] *= maxAbsElement;
                    }
                    return res;
                }
            }

            // Picks the eigenvalue whose shifted matrix holds the largest entry; for example
            // maxEntry values 0.2, 0.9 and 0.5 select index 1, and that row is then normalized.
            double maxMaxEntry = maxEntry[0];
            int maxIdx = 0;
            if (maxEntry[1] > maxMaxEntry)
            {
                maxMaxEntry = maxEntry[1];
                maxIdx = 1;
            }
            if (maxEntry[2] > maxMaxEntry)
            {
                maxIdx = 2;
            }
            maxRow[maxIdx] = NormalizeVector(maxRow[maxIdx]);

            // s_rowIdx holds the cyclic permutations as whole-number Point3D values, and rounding
            // turns them back into indices. For example, maxIdx 1 gives i0 = 2, i1 = 0 and i2 = 1,
            // so the chosen eigenvalue is always solved first.
            res = ComputeVectors(normalizedMatrix, eigenVals, maxRow[maxIdx], (int)Math.Round(s_rowIdx[maxIdx].X), 
                (int)Math.Round(s_rowIdx[maxIdx].Y), (int)Math.Round(s_rowIdx[maxIdx].Z));
            // Undoes the scaling so the caller sees eigenvalues of the original matrix; the
            // vectors need no change, because scaling a matrix leaves its eigenvectors the same.
            for (int j = 0; j < 3; j++)
            {
                eigenVals[j] *= maxAbsElement;
            }
            return res;
        }
    }
}
