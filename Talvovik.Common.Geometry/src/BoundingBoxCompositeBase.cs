/*
 * Keeps its own bounds plus a list of child boxes of type T, and passes each point, reset,
 * inflation and translation on to the children as well. The default AddPointInternal gives every
 * point to every child, and subclasses override it to pick children by position. The constructor
 * keeps the caller's list, and PointBoxes returns the live child objects, so changes made through
 * either reach this box.
 */
using System.Collections.Generic;

namespace Talvovik.Common.Geometry
{
    public class BoundingBoxCompositeBase<T> : BoundingBoxBase where T:BoundingBoxBase
    {
        protected List<T> m_pointBoxes;

        public T[] PointBoxes
        {
            get
            {
                return m_pointBoxes.ToArray();
            }
        }

        public BoundingBoxCompositeBase(List<T> pointBoxes)
        {
            m_pointBoxes = pointBoxes;
        }

        /// <summary>
        /// Makes a shallow copy: the list is new, but the clone's children are the same objects as
        /// the original's. The bounds are copied.
        /// </summary>
        protected BoundingBoxCompositeBase(BoundingBoxCompositeBase<T> other)
            : this(new List<T>(other.PointBoxes))
        {
            m_min = other.m_min;
            m_max = other.m_max;
        }

        protected override void MakeEmptyInternal()
        {
            for (int i = 0; i < m_pointBoxes.Count; i++)
            {
                m_pointBoxes[i].MakeEmpty();
            }
        }

        protected override void MakeInfiniteInternal()
        {
            for (int i = 0; i < m_pointBoxes.Count; i++)
            {
                m_pointBoxes[i].MakeInfinite();
            }
        }

        public override void AddPoint(Point3D p)
        {
            // The outer bounds grow before the children receive the point.
            base.AddPoint(p);

            AddPointInternal(p);
        }

        protected virtual void AddPointInternal(Point3D p)
        {
            foreach (T pointBox in m_pointBoxes)
            {
                pointBox.AddPoint(p);
            }
        }

        protected override void InflateInternal(double value)
        {
            for (int i = 0; i < m_pointBoxes.Count; i++)
            {
                // Each child's Inflate also changes only X and Y, and then reaches that child's
                // own children.
                m_pointBoxes[i].Inflate(value);
            }
        }

        public override void Translate(Point3D delta)
        {
            base.Translate(delta);

            for (int i = 0; i < m_pointBoxes.Count; i++)
            {
                m_pointBoxes[i].Translate(delta);
            }
        }

        public override IBoundingBox Clone()
        {
            // Builds a BoundingBoxCompositeBase<T> even when called on a subclass that does not
            // override Clone.
            return new BoundingBoxCompositeBase<T>(this);
        }
    }
}
