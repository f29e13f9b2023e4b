/*
 * Narrows the spline hit test to a time window on a cardinal spline through the pin points: a
 * point inside the outline counts only if its closest spline time lies between MinSegmentTime and
 * MaxSegmentTime inclusive.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Talvovik.Common.Geometry
{
    public class BoundingBoxSplineSegment : BoundingBoxSpline
    {
        // coordinates are in mms
        public BoundingBoxSplineSegment(PointF[] points, double width)
            : base(points, width)
        {

        }

        // coordinates are in mms
        public BoundingBoxSplineSegment(PointF[] points, double width, double maxZ, double minZ)
            : base(points, width, maxZ, minZ)
        {
        }


        /// <summary>
        /// The base copy constructor calls UpdatePathData, which rebuilds CardinalSpline, so only
        /// the time window is copied here.
        /// </summary>
        protected BoundingBoxSplineSegment(BoundingBoxSplineSegment splineBox):base(splineBox)
        {
            MinSegmentTime = splineBox.MinSegmentTime;
            MaxSegmentTime = splineBox.MaxSegmentTime;
        }
        
        public float MinSegmentTime { get; set; }
        public float MaxSegmentTime { get; set; }
        public CardinalSpline CardinalSpline { get; set; }

        public override IBoundingBox Clone()
        {
            return new BoundingBoxSplineSegment(this);
        }

        public override void UpdatePathData()
        {
            base.UpdatePathData();
            // A spline needs at least two pin points; with fewer the time check in ContainsXY is
            // skipped.
            if (m_pinPoints.Count > 1)
            {
                CardinalSpline = new CardinalSpline(m_pinPoints.ToArray());
            }
            else
            {
                CardinalSpline = null;
            }
        }

        public override bool ContainsXY(PointF p)
        {
            bool contains = base.ContainsXY(p);
            if (contains && CardinalSpline !=  null)
            {
               float colTime =  CardinalSpline.GetClosestTime(p);
               // Both bounds default to 0, so until they are set only a closest time of exactly 0
               // passes.
               contains &= colTime >= MinSegmentTime && colTime <= MaxSegmentTime;
            }
            return contains;
        }
    }
}
