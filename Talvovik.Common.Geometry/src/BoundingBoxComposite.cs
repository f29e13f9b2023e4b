/*
 * Splits a box into children that each cover an XY rectangle. Adding a point grows the outer
 * bounds and every child whose rectangle contains the point's X and Y, so each child ends up with
 * the Z range of the points over it. SliceZ clamps heights child by child and then sets the outer
 * Z to cover all the results.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

namespace Talvovik.Common.Geometry
{
    public class BoundingBoxComposite : BoundingBoxCompositeBase<BoundingBox>
    {
        public RectangleF[] PointRects
        {
            get
            {
                List<RectangleF> rects = new List<RectangleF>();
                foreach (BoundingBox pointBox in m_pointBoxes)
                {
                    if (!pointBox.IsEmpty)
                    {
                        rects.Add(pointBox.ProjectToXYPlane());
                    }
                }

                return rects.ToArray();
            }
        }

        /// <summary>
        /// Calling MakeEmptyBase rather than MakeEmpty resets only the outer bounds, so the given
        /// children keep their bounds.
        /// </summary>
        public BoundingBoxComposite(List<BoundingBox> pointBoxes)
            : base(pointBoxes)
        {
            MakeEmptyBase();
        }

        public BoundingBoxComposite(RectangleF[] recs)
            : base(new List<BoundingBox>())
        {
            m_pointBoxes =new List<BoundingBox>();
            for (int i = 0; i < recs.Length; i++)
            {
                // The inverted Z lets the first point inside the rectangle set the child's Z
                // range.
                m_pointBoxes.Add(new BoundingBox(new Point3D(recs[i].X, recs[i].Y, double.MaxValue),
                                                      new Point3D(recs[i].X + recs[i].Width, recs[i].Y + recs[i].Height,
                                                                  double.MinValue)));
            }
            MakeEmptyBase();
        }

        /// <summary>
        /// Unlike the base copy constructor, this clones each child, so the copy and the original
        /// do not share children.
        /// </summary>
        protected BoundingBoxComposite(BoundingBoxComposite compositeBox)
            : base(new List<BoundingBox>())
        {
            m_pointBoxes = new List<BoundingBox>();
            for (int i = 0; i < compositeBox.m_pointBoxes.Count; i++)
            {
                m_pointBoxes.Add((BoundingBox)compositeBox.m_pointBoxes[i].Clone());
            }

            m_min = compositeBox.m_min;
            m_max = compositeBox.m_max;
        }

        public void SliceZ(float minHeight, float maxHeight)
        {
            float slicedZMin;
            float minZ = float.MaxValue;
            float slicedZMax;
            float maxZ = float.MinValue;

            // SliceZ is applied to each child that got points and to the whole box. The final Z
            // range covers every sliced result.
            if (!IsEmpty) {
                foreach (BoundingBox pointBox in m_pointBoxes)
                {
                    // Children still holding an inverted Z have received no point, so they are
                    // skipped.
                    if (pointBox.Min.Z <= pointBox.Max.Z)
                    {
                        slicedZMin = (float)pointBox.Min.Z;
                        slicedZMax = (float)pointBox.Max.Z;

                        BoundingBox.SliceZ(ref slicedZMin, ref slicedZMax, minHeight, maxHeight);

                        // ClipZ only moves bounds inward, so a SliceZ result that extends the
                        // range leaves the child unchanged but still widens the outer range. A
                        // child with Z from 0 to 2 and minHeight 5 slices to -3 to 2, stays at 0
                        // to 2, and lowers minZ to -3.
                        pointBox.ClipZ(slicedZMin, slicedZMax);

                        minZ = Math.Min(minZ, slicedZMin);
                        maxZ = Math.Max(maxZ, slicedZMax);
                    }
                }

                slicedZMin = (float)Min.Z;
                slicedZMax = (float)Max.Z;
                BoundingBox.SliceZ(ref slicedZMin, ref slicedZMax, minHeight, maxHeight);
                minZ = Math.Min(minZ, slicedZMin);
                maxZ = Math.Max(maxZ, slicedZMax);
                m_min.Z = minZ;
                m_max.Z = maxZ;
            }
        }

        protected override void MakeEmptyInternal()
        {
            for (int i = 0; i < m_pointBoxes.Count; i++)
            {
                // Resets each child's Z to the inverted extremes while keeping its XY rectangle,
                // so the child still collects points.
                m_pointBoxes[i].ClipZ(double.MaxValue, double.MinValue);
            }
        }

        protected override void MakeInfiniteInternal()
        {
            for (int i = 0; i < m_pointBoxes.Count; i++)
            {
                // Only Z is made infinite, and each child keeps its XY rectangle.
                m_pointBoxes[i].MakeZInfinity();
            }
        }

        protected override void AddPointInternal(Point3D p)
        {
            foreach (BoundingBox pointBox in m_pointBoxes)
            {
                // ContainsXY is inclusive, so a point on an edge shared by two children is added
                // to both.
                if (pointBox.ContainsXY(new PointF((float)p.X, (float)p.Y)))
                {
                    pointBox.AddPoint(p);
                }
            }
        }

        public override IBoundingBox Clone()
        {
            return new BoundingBoxComposite(this);
        }
    }
}
