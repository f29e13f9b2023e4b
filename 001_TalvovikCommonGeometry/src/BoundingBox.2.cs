using System;
using System.Linq;

namespace Talvovik.Common.Geometry
{
    /// <summary>
    /// Represents a projection bounding box
    /// </summary>
    public class BoundingBox
    {
        /// <summary>
        /// Starts inverted so the first added point sets both Min and Max; an empty box has Min
        /// above Max, and its Center is not a real point.
        /// </summary>
        protected Point3D m_min = new Point3D(double.MaxValue, double.MaxValue, double.MaxValue);
        protected Point3D m_max = new Point3D(double.MinValue, double.MinValue, double.MinValue);

        public BoundingBox()
        {
        }

        public BoundingBox(Point3D min, Point3D max)
        {
            m_min = min;
            m_max = max;
        }

        /// <summary>
        /// Grows the box on each axis independently; adding a point inside changes nothing.
        /// </summary>
        public virtual void AddPoint(Point3D p)
        {
            m_min.X = Math.Min(p.X, m_min.X);
            m_min.Y = Math.Min(p.Y, m_min.Y);
            m_min.Z = Math.Min(p.Z, m_min.Z);

            m_max.X = Math.Max(p.X, m_max.X);
            m_max.Y = Math.Max(p.Y, m_max.Y);
            m_max.Z = Math.Max(p.Z, m_max.Z);
        }

        public virtual void AddPoints(Point3DList list)
        {
            foreach (Point3D p in list)
            {
                this.AddPoint(p);
            }
        }

        public Point3D Min
        {
            get { return m_min; }
        }

        public Point3D Max
        {
            get { return m_max; }
        }

        public Point3D Center
        {
            get { return new Point3D((Min.X + Max.X) / 2, (Min.Y + Max.Y) / 2, (Min.Z + Max.Z) / 2); }
        }

        /// <summary>
        /// Inclusive on every face. An empty box contains nothing.
        /// </summary>
        public bool Contains(Point3D p)
        {
            return (p.X >= m_min.X) && (p.Y >= m_min.Y) && (p.Z >= m_min.Z) &&
                   (p.X <= m_max.X) && (p.Y <= m_max.Y) && (p.Z <= m_max.Z);
        }
    }
}
