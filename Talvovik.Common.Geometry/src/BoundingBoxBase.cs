/*
 * Keeps the Min and Max corners shared by plain and composite boxes. MakeEmpty, MakeInfinite and
 * Inflate do their own work on these corners and then call an abstract hook, so a subclass can
 * apply the same change to its children. An empty box is encoded as min at float.MaxValue and max
 * at float.MinValue on every axis, and IsEmpty compares both corners with those values.
 */
using System;
using System.Drawing;

namespace Talvovik.Common.Geometry
{
    public abstract class BoundingBoxBase : IBoundingBox
    {
        protected Point3D m_max;
        protected Point3D m_min;

        public Point3D Max
        {
            get
            {
                return m_max;
            }
        }

        public Point3D Min
        {
            get
            {
                return m_min;
            }
        }

        public bool IsEmpty
        {
            get
            {
                return BoundingBox.Empty.Max.Equals(m_max) && BoundingBox.Empty.Min.Equals(m_min);
            }
        }

        public void MakeEmpty()
        {
            MakeEmptyBase();
            MakeEmptyInternal();
        }

        protected void MakeEmptyBase()
        {
            // Inverted extremes make any added point lower the min and raise the max. An empty box
            // given point (1,2,3) ends with both corners at (1,2,3).
            m_min.X = float.MaxValue;
            m_min.Y = float.MaxValue;
            m_min.Z = float.MaxValue;
            m_max.X = float.MinValue;
            m_max.Y = float.MinValue;
            m_max.Z = float.MinValue;
        }

        public void MakeInfinite()
        {
            m_min.X = float.MinValue;
            m_min.Y = float.MinValue;
            m_min.Z = float.MinValue;
            m_max.X = float.MaxValue;
            m_max.Y = float.MaxValue;
            m_max.Z = float.MaxValue;

            MakeInfiniteInternal();
        }

        public virtual void AddPoint(Point3D p)
        {
            // Only AddPoint takes this lock, so concurrent AddPoint calls on one box run one at a
            // time.
            lock (this)
            {
                if (p.X < Min.X)
                    m_min.X = p.X;
                if (p.Y < Min.Y)
                    m_min.Y = p.Y;
                if (p.Z < Min.Z)
                    m_min.Z = p.Z;
                if (p.X > Max.X)
                    m_max.X = p.X;
                if (p.Y > Max.Y)
                    m_max.Y = p.Y;
                if (p.Z > Max.Z)
                    m_max.Z = p.Z;
            }
        }

        /// <summary>
        /// Both edges are inclusive, and Z is ignored.
        /// </summary>
        public virtual bool ContainsXY(PointF p)
        {
            bool containsX = p.X >= Min.X && p.X <= Max.X;
            bool containsY = p.Y >= Min.Y && p.Y <= Max.Y;

            return containsX && containsY;
        }

        public virtual bool ContainsXY(Point3D p)
        {
            bool containsX = p.X >= Min.X && p.X <= Max.X;
            bool containsY = p.Y >= Min.Y && p.Y <= Max.Y;

            return containsX && containsY;
        }

        public virtual bool Contains(Point3D p)
        {
            // Each bound is inclusive and also accepts values within GeometryUtils.IsFloatsEqual
            // tolerance of it.
            if ((p.X >= Min.X || GeometryUtils.IsFloatsEqual(p.X, Min.X)) &&
                (p.X <= Max.X || GeometryUtils.IsFloatsEqual(p.X, Max.X)))
            {
                if ((p.Y >= Min.Y || GeometryUtils.IsFloatsEqual(p.Y, Min.Y)) &&
                    (p.Y <= Max.Y || GeometryUtils.IsFloatsEqual(p.Y, Max.Y)))
                {
                    if (((p.Z >= Min.Z || GeometryUtils.IsFloatsEqual(p.Z, Min.Z)) &&
                         (p.Z <= Max.Z || GeometryUtils.IsFloatsEqual(p.Z, Max.Z))))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public virtual bool Intersects(IBoundingBox box)
        {
            return IntersectsInternal(this, box) && IntersectsInternal(box, this);
        }

        /// <summary>
        /// The test is strict on every axis, so boxes that only touch do not intersect.
        /// </summary>
        static bool IntersectsInternal(IBoundingBox box1, IBoundingBox box2)
        {
            return box1.Min.X < box2.Max.X && box1.Max.X > box2.Min.X &&
                   box1.Min.Y < box2.Max.Y && box1.Max.Y > box2.Min.Y &&
                   box1.Min.Z < box2.Max.Z && box1.Max.Z > box2.Min.Z;
        }

        /// <summary>
        /// Uses double extremes, while MakeInfinite and MakeEmpty use float extremes.
        /// </summary>
        public void MakeZInfinity()
        {
            m_max.Z = double.MaxValue;
            m_min.Z = double.MinValue;
        }

        public void MakeZEmpty()
        {
            m_max.Z = double.MinValue;
            m_min.Z = double.MaxValue;
        }

        /// <summary>
        /// Z is left unchanged, and a negative value shrinks X and Y.
        /// </summary>
        public void Inflate(double value)
        {
            m_min.X -= value;
            m_min.Y -= value;
            m_max.X += value;
            m_max.Y += value;
            InflateInternal(value);
        }

        public virtual void Translate(Point3D delta)
        {
            m_min += delta;
            m_max += delta;
        }

        /// <summary>
        /// Clamps the height zMax - zMin to the range |minHeight| to |maxHeight|. A positive limit
        /// keeps zMax and moves zMin; a negative one keeps zMin and moves zMax. With zMin 0 and
        /// zMax 2, minHeight 5 gives zMin -3 and minHeight -5 gives zMax 5. With zMin 0 and zMax
        /// 10, maxHeight 4 gives zMin 6.
        /// </summary>
        public static void SliceZ(ref float zMin, ref float zMax, float minHeight, float maxHeight)
        {
            float height = zMax - zMin;
            if (height < Math.Abs(minHeight))                
            {
                if (minHeight > 0)
                {
                    zMin = zMax - minHeight;
                }
                else
                {
                    zMax = zMin - minHeight;
                }
            }
            else if (height > Math.Abs(maxHeight))
            {
                if (maxHeight > 0)
                {
                    zMin = zMax - maxHeight;
                }
                else
                {
                    zMax = zMin - maxHeight;
                }
            }
        }

        protected BoundingBoxBase() { }
        protected abstract void MakeEmptyInternal();
        protected abstract void MakeInfiniteInternal();
        public abstract IBoundingBox Clone();
        protected abstract void InflateInternal(double value);
    }
}
