using System;
using System.Collections.Generic;
using System.Globalization;

namespace Talvovik.Common.Geometry
{
    /// <summary>
    /// A point or vector in 3D space with double components.
    /// </summary>
    [Serializable]
    public struct Point3D
    {
        public double X;
        public double Y;
        public double Z;

        public Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// The origin (0, 0, 0).
        /// </summary>
        public static Point3D Empty
        {
            get { return new Point3D(0, 0, 0); }
        }

        /// <summary>
        /// The cross product this x b, right-handed.
        /// </summary>
        public Point3D Cross(Point3D b)
        {
            return new Point3D(Y * b.Z - b.Y * Z,
                Z * b.X - b.Z * X,
                X * b.Y - b.X * Y);
        }

        public static Point3D operator +(Point3D a, Point3D b)
        {
            return new Point3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Point3D operator -(Point3D a, Point3D b)
        {
            return new Point3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Point3D operator *(Point3D a, double s)
        {
            return new Point3D(a.X * s, a.Y * s, a.Z * s);
        }

        public static Point3D operator *(double s, Point3D a)
        {
            return a * s;
        }

        public static Point3D operator /(Point3D a, double s)
        {
            return new Point3D(a.X / s, a.Y / s, a.Z / s);
        }

        /// <summary>
        /// The dot product.
        /// </summary>
        public static double operator *(Point3D a, Point3D b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        /// <summary>
        /// Maps the point through an inverse mirror transformation. The reading taken here:
        /// Transform.X and Transform.Y are the slopes and Transform.Z the scale of the tilted
        /// mirror's image, so the point maps to (x + T.X*z, y + T.Y*z, T.Z*z) + Shift.
        /// </summary>
        public static Point3D operator *(Point3D p, IMirrorInvTransformation mit)
        {
            Point3D t = mit.Transform;
            return new Point3D(p.X + t.X * p.Z, p.Y + t.Y * p.Z, t.Z * p.Z) + mit.Shift;
        }

        public static bool operator ==(Point3D a, Point3D b)
        {
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }

        public static bool operator !=(Point3D a, Point3D b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Point3D && this == (Point3D)obj;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        }

        public override string ToString()
        {
            return String.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", X, Y, Z);
        }
    }

    /// <summary>
    /// A list of points.
    /// </summary>
    public class Point3DList : List<Point3D>
    {
    }
}
