/*
 * Stores a 3x3 matrix row by row in nine doubles, with entry (i, j) at index i * 3 + j. Init must
 * run before any other member, since a default instance has no array. Copying the struct copies
 * only the array reference, so both copies then change together. Clone allocates a separate array.
 */
using System;

namespace Talvovik.Common.Geometry
{
    /// <summary>
    /// Represents a 3x3 matrix
    /// </summary>
    public struct Matrix3x3
    {
        /// <summary>
        /// Row-major: row 1 is at indexes 3, 4 and 5.
        /// </summary>
        private double[] m_array;

        public void Init()
        {
            m_array = new double[9];
        }

        public double this[int i, int j]
        {
            get { return m_array[i * 3 + j]; }
            set { m_array[i * 3 + j] = value; }
        }

        /// <summary>
        /// Largest magnitude among the entries.
        /// </summary>
        public double GetMaxEntry()
        {
            // Starting at double.MinValue lets the first absolute value always win; an all-zero
            // matrix returns 0.
            double max = double.MinValue;
            for (int i = 0; i < 9; i++)
            {
                if (max < Math.Abs(m_array[i]))
                {
                    max = Math.Abs(m_array[i]);
                }
            }
            return max;
        }

        public double Determinant()
        {
            // Expands by the rule of Sarrus: three products along the down-right diagonals minus
            // three along the down-left ones.
            return m_array[0] * m_array[4] * m_array[8] +
                    m_array[1] * m_array[5] * m_array[6] +
                    m_array[2] * m_array[3] * m_array[7] -
                    m_array[2] * m_array[4] * m_array[6] -
                    m_array[1] * m_array[3] * m_array[8] -
                    m_array[0] * m_array[5] * m_array[7];
        }

        public double Trace()
        {
            return m_array[0] + m_array[4] + m_array[8];
        }

        public Matrix3x3 Clone(double scaleFactor)
        {
            Matrix3x3 ret = new Matrix3x3();
            ret.Init();
            for (int i = 0; i < 9; i++)
            {
                // Scales every entry. Example: a factor of 2 doubles the determinant eightfold,
                // since the matrix is 3x3.
                ret.m_array[i] = m_array[i] * scaleFactor;
            }

            return ret;
        }

        public Matrix3x3 Clone()
        {
            Matrix3x3 ret = new Matrix3x3();
            ret.Init();
            Array.Copy(m_array, ret.m_array, m_array.Length);

            return ret;
        }

        public Point3D GetRow(int rowIndex)
        {
            int startIndex = rowIndex * 3;
            return new Point3D(m_array[startIndex], m_array[startIndex + 1], m_array[startIndex + 2]);
        }

        public static Point3D operator *(Matrix3x3 m, Point3D p)
        {
            // Multiplies the matrix by p as a column vector: each output coordinate is one row
            // dotted with p.
            double newX = m.m_array[0] * p.X + m.m_array[1] * p.Y + m.m_array[2] * p.Z;
            double newY = m.m_array[3] * p.X + m.m_array[4] * p.Y + m.m_array[5] * p.Z;
            double newZ = m.m_array[6] * p.X + m.m_array[7] * p.Y + m.m_array[8] * p.Z;
            return new Point3D(newX, newY, newZ);
        }
    }
}
