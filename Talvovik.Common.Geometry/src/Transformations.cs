using System;

namespace Talvovik.Common.Geometry
{
    /// <summary>
    /// Class for calculating a distorted image of the origin image reflected by a spherical mirror using linear transformation.
    /// The origin image assuming to be far-away from the mirror.
    /// </summary>
    public class MirrorTransformation : IMirrorTransformation
    {
        /// <summary>
        ///The maximum distance from the mirror center to it's edge
        /// </summary>
        protected float m_lensDistanceMax;

        /// <summary>
        ///A three-dimensional vector of the shifting values for x,y and z 
        /// </summary>
        protected Point3D m_shift;

        /// <summary>
        ///A three-dimensional vector representing the transformation matrix to be multiplied by the origin point
        /// </summary>
        protected Point3D m_transform;

        #region IMirrorTransformation Members

        public float LensDistanceMax
        {
            get
            {
                return m_lensDistanceMax;
            }
            set
            {
                m_lensDistanceMax = value;
            }
        }

        /// <summary>
        ///Gets the shifting values for x,y and z
        /// </summary>
        public Point3D Shift
        {
            get
            {
                return m_shift;
            }
            set
            {
                m_shift = value;
            }
        }

        /// <summary>
        ///Gets a three-dimensional vector representing the transformation matrix to be multiplied by the origin point
        /// </summary>
        public Point3D Transform
        {
            get
            {
                return m_transform;
            }
            set
            {
                m_transform = value;
            }
        }

        #endregion

        /// <summary>
        ///The function create the inverse transformation matrix from the mirror to the plane.
        ///It create the matrix for the case of a spherical mirror and the image is formed in the mirror and projected to the scanner plane.
        /// </summary>
        public virtual IMirrorInvTransformation CalcInverse()
        {
            MirrorInvTransformation inv = new MirrorInvTransformation();
            // Transform.X and Y are read as sines of tilt angles and must lie in [-1, 1]; outside
            // that range Asin returns NaN.
            double thetaX = Math.Asin(Transform.X);
            double thetaY = Math.Asin(Transform.Y);

            inv.LensDistanceMax = LensDistanceMax;
            // Shift and LensDistanceMax are carried over as they are, not inverted.
            inv.Shift = Shift;
            // For example, X 0.5 (θx 30°) and Y 0 give (0.577, 0, 1.155).
            inv.Transform = new Point3D((float)(Math.Tan(thetaX) / Math.Cos(thetaY)), (float)(-Math.Tan(thetaY) / Math.Cos(thetaX)), (float)(1 / (Math.Cos(thetaX) * Math.Cos(thetaY))));
            return inv;
        }

    }

    /// <summary>
    /// Only holds values; the inverse is computed by MirrorTransformation.CalcInverse.
    /// </summary>
    public class MirrorInvTransformation : IMirrorInvTransformation
    {

        private float m_lensDistanceMax;
        private Point3D m_shift;
        private Point3D m_transform;

        #region IMirrorInvTransformation Members

        public float LensDistanceMax
        {
            get
            {
                return m_lensDistanceMax;
            }
            set
            {
                m_lensDistanceMax = value;
            }
        }

        public Point3D Shift
        {
            get
            {
                return m_shift;
            }
            set
            {
                m_shift = value;
            }
        }

        public Point3D Transform
        {
            get
            {
                return m_transform;
            }
            set
            {
                m_transform = value;
            }
        }

        #endregion
    }
}
