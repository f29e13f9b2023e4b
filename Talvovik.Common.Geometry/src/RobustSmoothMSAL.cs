/*
 * Smooths a point's height by repeatedly moving it along a given normal by a Gaussian-weighted
 * mean of its neighbours' signed distances from the plane through it. Each pass refills the shared
 * height list through CalcTheta, shrinks the step by m_k, and pulls back toward the original point
 * in proportion to the heights' spread.
 */
using System;
using System.Collections.Generic;

namespace Talvovik.Common.Geometry
{
    public class RobustSmoothMSAL
    {
        double m_k;
        double m_maxTheta;
        /// <summary>
        /// Scratch heights reused by every pass; CalcIteration clears it before CalcTheta appends,
        /// so one instance must not run two Smooth calls at once.
        /// </summary>
        List<double> m_hList = new List<double>(100);

        public RobustSmoothMSAL(double k, double maxTheta)
        {
            m_k = k;
            m_maxTheta = maxTheta;
        }

        public Point3D Smooth(Point3D point, Point3D normal, List<Point3D> neighbors, int iterationsNum)
        {
            Point3D p = point;
            double k = 1;
            // Start iterative process
            for (int i = 0; i < iterationsNum; i++)
            {
                p = CalcIteration(neighbors, p, k, point, normal);
                //Throttle kernel
                k *= m_k;
            }
            return p;
        }

        private Point3D CalcIteration(List<Point3D> neighborsList, Point3D point, double k, Point3D originalPoint, Point3D normal)
        {
            Point3D modifiedPoint = new Point3D(point.X, point.Y, point.Z);
            m_hList.Clear();
            double theta = CalcTheta(neighborsList, point, normal, m_hList, originalPoint);
            double sigSqr = theta * theta;

            double s0 = 0, sZ = 0;
            for (int i = 0; i < m_hList.Count; i++)
            {
                // This is a Gaussian weight with sigma = theta, so neighbours far from the plane
                // count less. With theta 0 all heights are equal, and so are their weights.
                double s = sigSqr > 0 ? Math.Exp(-(m_hList[i] * m_hList[i]) / (2 * sigSqr)) : 1;
                s0 += s;
                sZ += s * m_hList[i];
            }
            double sZNormlizedByS0 = sZ / s0;

            //Modify point position along the plane normal
            double thetaNormlized = theta / m_maxTheta;
            // With thetaNormlized 1 the result is the original point plus the normal step; with 0
            // it is the current point plus the step; above 1 it overshoots past the original.
            modifiedPoint = modifiedPoint + normal * k * sZNormlizedByS0 + (originalPoint - modifiedPoint) * thetaNormlized;
            Point3D returnPoint = point;
            returnPoint.Z = modifiedPoint.Z;
            return returnPoint;
        }

        public static double CalcTheta(List<Point3D> neighborsList, Point3D point, Point3D normal, List<double> hList, Point3D original)
        {
            double h = 0;
            for (int i = 0; i < neighborsList.Count; i++)
            {
                Point3D np = neighborsList[i];
                // Neighbours equal to the original point are skipped; if none remain, both
                // averages are 0/0, which is NaN.
                if (np != original)
                {
                    double d = normal.X * (np.X - point.X) +
                        normal.Y * (np.Y - point.Y) +
                        normal.Z * (np.Z - point.Z);
                    hList.Add(d);
                    h += d;
                }
            }
            h /= hList.Count;
            double t = 0;
            //Calc theta
            for (int i = 0; i < hList.Count; i++)
            {
                t += Math.Abs(hList[i] - h);
            }
            // Twice the mean absolute deviation: heights -1, 1, 3 have mean 1, deviations 2, 0, 2,
            // so theta is 8/3.
            return 2 * t / hList.Count;
        }
    }
}
