using System;

namespace Talvovik.Common.Geometry
{
    /// <summary>
    /// Represents a 3d cylinder 
    /// </summary>
    public class Cylinder
    {
        public Point3D CenterPointTop { get; private set; }
        public Point3D CenterPointBottom { get; private set; }

        public double Height { get; private set; }
        public double Radius { get; private set; }
        /// <summary>
        /// The bottom is found from the top by moving height along the direction, so the direction
        /// should be a unit vector for Height to equal the true length.
        /// </summary>
        public Cylinder(Point3D centerPointTop, Point3D cylinderDirection, double height, double radius)
        {
            CenterPointTop = centerPointTop;
            CenterPointBottom = new Point3D(centerPointTop.X + cylinderDirection.X * height,
                                            centerPointTop.Y + cylinderDirection.Y * height,
                                            centerPointTop.Z + cylinderDirection.Z * height
                                            );
            Height = height;
            Radius = radius;
        }

        // Indicate whether or not a point is inside a cylinder 
        public bool Contains(Point3D point)
        {
            double vx = this.CenterPointTop.X - this.CenterPointBottom.X;
            double vy = this.CenterPointTop.Y - this.CenterPointBottom.Y;
            double vz = this.CenterPointTop.Z - this.CenterPointBottom.Z;

            double wx = point.X - this.CenterPointBottom.X;
            double wy = point.Y - this.CenterPointBottom.Y;
            double wz = point.Z - this.CenterPointBottom.Z;

            // Dot product of the point offset with the axis vector from bottom to top; the axis
            // vector has length Height for a unit direction.
            double proj = (wx * vx) + (wy * vy) + (wz * vz);

            // Negative means the point is below the bottom face.
            if (proj < 0 || Math.Sqrt(proj) > Height)
            {
                return false;
            }

            // Squared offset minus the squared axial part gives the squared distance from the axis;
            // the axis vector has length Height.
            if (Math.Sqrt(wx * wx + wy * wy + wz * wz - proj * proj / (Height * Height)) > Radius)
            {
                return false;
            }

            return true;
        }
    }
}
