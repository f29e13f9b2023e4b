using System.Collections.Generic;

namespace Talvovik.Common.Geometry
{
    /// <summary>
    /// Fits a plane from the eigen decomposition of the points' covariance about their centroid.
    /// Each overload enumerates the points more than once, so the sequence must yield the same
    /// points every time.
    /// </summary>
    public class PlaneFit
    {
        /// <summary>
        /// Fit a plane to a set of 3d points using Orthogonal Regression
        /// </summary>
        /// <param name="points">3D Points</param>
        /// <param name="hessianForm">the d value of the ax+by+cz+d=0</param>
        /// <param name="curvature">0 is flat. 0.33 is a planar distribution</param>
        /// <param name="centroid">The points centroid position</param>
        public static Point3D FitPlane(IEnumerable<Point3D> points, out double hessianForm, out double curvature, out Point3D centroid)
        {
            centroid = CalculateCentroid(points);
            return FitPlane(points, centroid, out hessianForm, out curvature);
        }

        /// <summary>
        /// Fit a plane to a set of 3d points using Orthogonal Regression
        /// </summary>
        /// <param name="points">3D Points</param>
        /// <param name="hessianForm">the d value of the ax+by+cz+d=0</param>
        /// <param name="curvature">0 is flat. 0.33 is a planar distribution</param>
        /// <returns>the plane normal</returns>
        public static Point3D FitPlane(IEnumerable<Point3D> points, out double hessianForm, out double curvature)
        {
            Point3D centroid = CalculateCentroid(points);
            return FitPlane(points, centroid, out hessianForm, out curvature);
        }

        /// <summary>
        /// Fit a plane to a set of 3d points using Orthogonal Regression
        /// </summary>
        /// <param name="points">3D Points</param>
        /// <param name="centroid">The points centroid</param>
        /// <param name="hessianForm">the d value of the ax+by+cz+d=0</param>
        /// <param name="curvature">0 is flat. 0.33 is a planar distribution</param>
        public static Point3D FitPlane(IEnumerable<Point3D> points, Point3D centroid, out double hessianForm, out double curvature)
        {
            Matrix3x3 cm = CalcCovarianceMatrix(points, centroid);
            double[] eigenValues = new double[3];
            // Index 0 is used both as the normal and as the out-of-plane spread. The eigenvalues
            // must therefore come back with the smallest first.
            Point3D[] eigenVectors = EigenSystem3x3.CalcValuesAndVectors(cm, ref eigenValues);
            // Here Point3D * Point3D is a dot product. d = -n·c puts the centroid on the plane;
            // for example, normal (0,0,1) and centroid (1,2,5) give d = -5.
            hessianForm = eigenVectors[0] * centroid * (-1);
            // The trace equals the sum of the eigenvalues, so curvature = λ0 / (λ0+λ1+λ2). When
            // all points coincide the trace is 0 and curvature stays 0.
            curvature = cm.Trace();
            if (curvature != 0)
                curvature = eigenValues[0] / curvature;
            return eigenVectors[0];
        }

        /// <summary>
        /// Re-calculate the point position according to least square of input neighbor point
        /// </summary>
        public static Point3D Smooth(IEnumerable<Point3D> points, Point3D point, out Point3D normal, out double curvature)
        {
            double hessianForm;
            normal = FitPlane(points, out hessianForm, out curvature);
            // This is the signed distance from the plane, assuming a unit normal. Subtracting
            // normal * dot projects the point onto the plane; for example, normal (0,0,1), d -5
            // and z 7 give dot 2, so z becomes 5.
            double dot = normal * point + hessianForm;
            point = point - normal * dot;
            return point;
        }

        /// <summary>
        /// Re-calculate the point position according to least square of input neighbor point
        /// </summary>
        /// <param name="point">the input point to smooth</param>
        /// <param name="normal">the input normal of the kernel point</param>
        /// <param name="centroid">the centroid of the points</param>
        /// <returns>the smooth point</returns>
        public static Point3D Smooth(Point3D point, Point3D normal, Point3D centroid)
        {
            // This does the same projection with a caller-supplied normal, on the plane through
            // the centroid.
            double hessianForm = normal * centroid * (-1);
            double dot = normal * point + hessianForm;
            point = point - normal * dot;
            return point;
        }

        public static Point3D Smooth(IEnumerable<Point3D> points, Point3D point, Point3D normal)
        {
            Point3D centroid = CalculateCentroid(points);
            return Smooth(point, normal, centroid);
        }

        /// <summary>
        /// Only the upper triangle is accumulated, then mirrored. The sums are not divided by the
        /// count, which changes neither the eigenvectors nor the curvature ratio.
        /// </summary>
        private static Matrix3x3 CalcCovarianceMatrix(IEnumerable<Point3D> points, Point3D centroid)
        {
            Matrix3x3 cm = new Matrix3x3();
            cm.Init();
            foreach (Point3D pTmp in points)
            {
                Point3D p = pTmp - centroid;
                cm[1, 1] += p.Y * p.Y;
                cm[1, 2] += p.Y * p.Z;
                cm[2, 2] += p.Z * p.Z;
                cm[0, 0] += p.X * p.X;
                cm[0, 1] += p.Y * p.X;
                cm[0, 2] += p.Z * p.X;
            }
            cm[1, 0] = cm[0, 1];
            cm[2, 0] = cm[0, 2];
            cm[2, 1] = cm[1, 2];
            return cm;
        }

        public static Point3D CalculateCentroid(IEnumerable<Point3D> points)
        {
            Point3D centroid = new Point3D(0, 0, 0);
            int count = 0;
            foreach (Point3D p in points)
            {
                centroid = centroid + p;
                count += 1;
            }
            centroid = centroid / count;
            return centroid;
        }

    }
}
