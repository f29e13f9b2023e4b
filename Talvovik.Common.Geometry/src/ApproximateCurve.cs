/*
 * Smooths a polyline in place with a moving average bounded by fixed indices, then evaluates it as
 * a piecewise linear curve over 0 to MaxParam. The constructor copies the fixed indices but keeps
 * the caller's point array, which Create overwrites. Fixed points keep their values, and each
 * other point becomes the mean of seven samples.
 */
using System;

namespace Talvovik.Common.Geometry
{
    public class ApproximateCurve
    {
        private int[] m_fixedIndecies;
        private Point3D[] m_points;
        private int m_halfWindowSize;

        public double MaxParam
        {
            get
            {
                return m_points.Length - 1;
            }
        }

        public ApproximateCurve(int[] fixedIndecies, Point3D[] points)
        {
            m_fixedIndecies = new int[fixedIndecies.Length];
            fixedIndecies.CopyTo(m_fixedIndecies, 0);
            m_points = points;
            Create(3);
        }

        void Create(int halfWindowSize)
        {
            m_halfWindowSize = halfWindowSize;

            int fixedIdx = 0;
            for (int i = 0; i < m_points.Length; i++)
            {
                if (i == m_fixedIndecies[fixedIdx])
                {
                    if (fixedIdx < m_fixedIndecies.Length - 1)
                        fixedIdx++;
                } 
                else
                {
                    Point3D point = m_points[i];
                    for (int j = 1; j <= m_halfWindowSize; j++)
                    {
                        // Neighbours are clamped to the surrounding fixed indices. With fixed
                        // indices 4 and 10, point 5 reads index 4 three times below and 6, 7 and 8
                        // above.
                        Point3D belPoint = m_points[Math.Max(i - j, m_fixedIndecies[fixedIdx - 1])];
                        point += belPoint;
                        Point3D abvPoint = m_points[Math.Min(i + j, m_fixedIndecies[fixedIdx])];
                        point += abvPoint;
                    }

                    point = point * (1d / (m_halfWindowSize * 2 + 1));
                    m_points[i] = point;
                }
            }
        }

        int GetIdx(double t)
        {
            int idx = (int)Math.Floor(t);
            idx = Math.Min(Math.Max(0, idx), m_points.Length - 1);
            return idx;
        }

        public Point3D GetPoint(double t)
        {
            int startIdx = GetIdx(t);
            if (t == m_points.Length - 1)
            {
                return m_points[m_points.Length - 1];
            }
            else 
            {
                // For t = 2.25, startIdx is 2 and f is 0.25, giving the point a quarter of the way
                // from point 2 to point 3.
                double f = t - Math.Floor(t);
                Point3D dir = m_points[startIdx + 1] - m_points[startIdx];
                return m_points[startIdx] + dir * f;
            }
        }
    }
}
