/*
 * Declares a 3D box contract held as Min and Max corners, with empty, infinite and Z-only states,
 * plus a delegate mapping a 3D point to a screen point.
 */
using System.Drawing;

namespace Talvovik.Common.Geometry
{
    public interface IBoundingBox
    {
        Point3D Max { get; }
        Point3D Min { get; }
        bool IsEmpty { get; }
        void MakeEmpty();
        void MakeInfinite();
        void MakeZInfinity();
        void MakeZEmpty();
        void Inflate(double value);
        bool Intersects(IBoundingBox box);
        void AddPoint(Point3D p);
        bool ContainsXY(PointF p);
        bool Contains(Point3D p);
        void Translate(Point3D delta);
        IBoundingBox Clone();
    }

    public delegate PointF ConvertPoint3DToScreenPoint(Point3D point);


}
