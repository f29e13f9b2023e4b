/*
 * Models a thick line in the XY plane, given as pin points in millimetres and a width, as a
 * composite of one square box per pin point plus two GDI+ paths built from the same points. Each
 * change to the points or the width ends in UpdatePathData, which rebuilds both paths so hit tests
 * and path queries see the new shape. Coordinates are multiplied by the drawing path factor on the
 * way into a path and divided by it on the way out, so callers work in millimetres. m_pinPoints
 * and the inherited m_pointBoxes are kept index-aligned, which GetMaxZ and GetMinZ rely on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using System.Drawing.Drawing2D;

namespace Talvovik.Common.Geometry
{
    public class BoundingBoxSpline : BoundingBoxComposite, IDisposable
    {
        #region Fields


        public const double FACTOR = 100.0;
        /// <summary>
        /// Scale applied to millimetre coordinates before they enter a GraphicsPath, and removed
        /// again when path points are read back.
        /// </summary>
        private static readonly float m_pathFactor = DrawingUtils.PATH_FACTOR;

        #region Private Members

        /// <summary>
        /// mm to have path result in mm
        /// </summary>
        protected List<PointF> m_pinPoints;

        private double m_width;

        protected double m_halfWidthSQ;
        private GraphicsPath m_path;
        private GraphicsPath m_pinPointPath;

        #endregion Private Members

        #endregion Fields

        #region Properties
        public PointF[] PinPoints
        {
            get
            {
                // Returns a copy, so UpdatePathData can scale the array in place without changing
                // m_pinPoints.
                return m_pinPoints.ToArray();
            }
        }

        /// <summary>
        /// In mms
        /// </summary>
        public double Width
        {
            get { return m_width; }
            protected set
            {
                m_width = value;
                // (width/2) squared, written as width squared over 4; a width of 4 gives 4.
                m_halfWidthSQ = (m_width * m_width) / 4.0;
            }
        }

        #endregion Properties

        #region Constructor & Destructor & Delegates

        public BoundingBoxSpline(PointF[] points, double width)
            : base(CalcRectangleList(points, width))
        {
            // Width and m_pinPoints must both be set before UpdatePathData, which reads them.
            Width = width;
            m_pinPoints = new List<PointF>(points);
            UpdatePathData();
        }

        public BoundingBoxSpline(PointF[] points, double width, double maxZ, double minZ)
            : this(points, width)
        {
            for (int i = 0; i < m_pointBoxes.Count; i++)
            {
                // The children start with an inverted Z range, which ClipZ alone cannot widen.
                m_pointBoxes[i].MakeZInfinity();
                m_pointBoxes[i].ClipZ(minZ, maxZ);
            }
            // The composite's own Z range is set directly to the same limits given to its
            // children.
            m_max.Z = maxZ;
            m_min.Z = minZ;
        }

        protected BoundingBoxSpline(BoundingBoxSpline splineBox)
            : base(splineBox)
        {
            // Going through the setter recomputes m_halfWidthSQ, and the paths are rebuilt rather
            // than taken from the source, so disposing one copy leaves the other's paths in place.
            Width = splineBox.m_width;
            m_pinPoints = new List<PointF>(splineBox.m_pinPoints);
            UpdatePathData();
        }

        #endregion Constructor & Destructor & Delegates

        #region Public Methods

        #region Static Methods

        /// <summary>
        /// One square per point, side equal to width, centred on the point: point (10,5) with width
        /// 4 gives a 4-by-4 rectangle starting at (8,3). An empty array gives no rectangles.
        /// </summary>
        private static RectangleF[] CalcRectangleList(PointF[] points, double width)
        {
            List<RectangleF> rects = new List<RectangleF>();
            double halfWidth = width / 2.0;
            for (int i = 0; i < points.Length; ++i)
            {
                rects.Add(new RectangleF((float)(points[i].X - halfWidth),
                                      (float)(points[i].Y - halfWidth),
                                      (float)width,
                                      (float)width));
            }
            return rects.ToArray();

        }
        #endregion Static Methods

        /// <summary>
        /// Appends a pin point and a matching square whose Z range is inverted (Min.Z at
        /// double.MaxValue, Max.Z at double.MinValue), so the new box carries no valid height range
        /// of its own.
        /// </summary>
        public void ExpendSplineEnd(PointF pinPoint)
        {
            double halfWidth = m_width / 2;
            m_pinPoints.Add(pinPoint);
            m_pointBoxes.Add(new BoundingBox(new Point3D(pinPoint.X - halfWidth, pinPoint.Y - halfWidth, double.MaxValue)
                                           , new Point3D(pinPoint.X + halfWidth, pinPoint.Y + halfWidth, double.MinValue)));
            UpdatePathData();
        }

        /// <summary>
        /// Same as ExpendSplineEnd but at index 0, so every existing pin point and box moves up one
        /// index.
        /// </summary>
        public void ExpendSplineBeginning(PointF pinPoint)
        {
            double halfWidth = m_width / 2;
            m_pinPoints.Insert(0, pinPoint);
            m_pointBoxes.Insert(0, new BoundingBox(new Point3D(pinPoint.X - halfWidth, pinPoint.Y - halfWidth, double.MaxValue)
                                                 , new Point3D(pinPoint.X + halfWidth, pinPoint.Y + halfWidth, double.MinValue)));
            UpdatePathData();

        }

        /// <summary>
        /// Keeps pin points pinPointBeginIndex through pinPointEndIndex inclusive, with their
        /// boxes. An out-of-range pair, or an end not above the begin, changes nothing but still
        /// rebuilds the paths. Example: with 6 points, begin 1 and end 3 first remove indices 4 and
        /// 5, then index 0, leaving the former points 1 to 3.
        /// </summary>
        public void TrimSpline(int pinPointBeginIndex, int pinPointEndIndex)
        {
            if (pinPointBeginIndex < 0 || pinPointBeginIndex >= m_pinPoints.Count || pinPointEndIndex <= pinPointBeginIndex || pinPointEndIndex >= m_pinPoints.Count)
            {
                UpdatePathData();
            }
            else
            {
                if (pinPointEndIndex < m_pinPoints.Count)
                {
                    // The tail is cut first; cutting the head first would shift the points that
                    // pinPointEndIndex refers to.
                    m_pinPoints.RemoveRange(pinPointEndIndex + 1, m_pinPoints.Count - (pinPointEndIndex + 1));
                    m_pointBoxes.RemoveRange(pinPointEndIndex + 1, m_pointBoxes.Count - (pinPointEndIndex + 1));
                }
                if (pinPointBeginIndex > 0)
                {
                    m_pinPoints.RemoveRange(0, pinPointBeginIndex);
                    m_pointBoxes.RemoveRange(0, pinPointBeginIndex);
                }

                UpdatePathData();
            }
        }

        /// <summary>
        /// Reads the box at the same index as the pin point, relying on the two lists staying
        /// aligned.
        /// </summary>
        public double GetMaxZ(int pointIndex)
        {
            return m_pointBoxes[pointIndex].Max.Z;
        }

        public double GetMinZ(int pointIndex)
        {
            return m_pointBoxes[pointIndex].Min.Z;
        }
        #endregion Public Methods

        #region Protected Methods        
        /// <summary>
        /// After the base inflation the width grows by value, so width 4 inflated by 1 becomes 5,
        /// and the paths are rebuilt at the new width.
        /// </summary>
        protected override void InflateInternal(double value)
        {
            base.InflateInternal(value);
            Width += value;
            UpdatePathData();
        }

        public override bool Contains(Point3D p)
        {
            // Z is ignored; only the XY outline is tested.
            return ContainsXY(new PointF((float)p.X, (float)p.Y));
        }

        public override bool ContainsXY(PointF p)
        {
            bool contains = false;
            // The region test uses the shared DrawingUtils graphics device, so it runs under
            // DrawingUtils.SyncObj.
            lock (DrawingUtils.SyncObj)
            {
                using (Region r = new Region(m_path))
                {
                    // The probe is a 1-by-1 square in scaled units, that is 1/m_pathFactor mm, at
                    // the scaled point; any overlap with the outline counts as a hit.
                    r.Intersect(new RectangleF(p.X * m_pathFactor, p.Y * m_pathFactor, 1, 1));
                    contains = !r.IsEmpty(DrawingUtils.GraphicsDevice);
                }
            }
            return contains;
        }
        #endregion Protected Methods

        #region Path Methods

        /// <summary>
        /// Returns the vertex of the 1 mm pin-point path nearest the given millimetre point, not a
        /// point interpolated along the path's edges.
        /// </summary>
        public PointF GetClosestPointOnSplinePath(PointF point)
        {
            PointF minPoint = PointF.Empty;
            double minDistance = double.MaxValue;
            point = new PointF(point.X * m_pathFactor, point.Y * m_pathFactor);
            foreach (var pathPoint in m_pinPointPath.PathPoints)
            {
                double dist = GeometryUtils.DistanceBetweenTwoPoints(point, pathPoint);
                if (dist < minDistance)
                {
                    minDistance = dist;
                    minPoint = pathPoint;
                }
            }
            return new PointF(minPoint.X / m_pathFactor, minPoint.Y / m_pathFactor);
        }

        /// <summary>
        /// Moves the pin points and, through Translate, the child boxes by delta in XY with Z
        /// unchanged, then rebuilds the paths.
        /// </summary>
        public void Shift(PointF delta)
        {
            for (int i = 0; i < m_pinPoints.Count; i++)
            {
                m_pinPoints[i] = new PointF(m_pinPoints[i].X + delta.X, m_pinPoints[i].Y + delta.Y);
            }
            Translate(new Point3D(delta.X, delta.Y, 0));
            UpdatePathData();
        }
        #endregion Path Methods

        #region ICloneable implementation

        public override IBoundingBox Clone()
        {
            return new BoundingBoxSpline(this);
        }

        #endregion ICloneable implementation


        #region Update
        public virtual void UpdatePathData()
        {
            PointF[] points = PinPoints; //in mm


            // With no pin points the method returns before touching the paths, so any earlier
            // paths stay in place.
            if (points.Length == 0)
            {
                return;
            }

            for (int i = 0; i < points.Length; ++i)
            {
                // Scaling the copy returned by PinPoints leaves m_pinPoints in millimetres.
                points[i].X *= m_pathFactor;
                points[i].Y *= m_pathFactor;
            }

            // m_path is the full-width outline used for hit testing. m_pinPointPath is 1 mm wide
            // and feeds GetClosestPointOnSplinePath. The paths they replace are released first.
            if (m_path != null) m_path.Dispose();
            if (m_pinPointPath != null) m_pinPointPath.Dispose();
            m_path = DrawingUtils.CreatePath(points, (float)(m_width * m_pathFactor));
            m_pinPointPath = DrawingUtils.CreatePath(points, (float)(1 * m_pathFactor));
        }

        /// <summary>
        /// Vertices of the full-width outline, converted back to millimetres.
        /// </summary>
        public PointF[] GetSplinePath()
        {
            PointF[] points = new PointF[m_path.PathPoints.Length];
            for (int x = 0; x < m_path.PathPoints.Length; x++)
            {
                points[x] = new PointF(m_path.PathPoints[x].X / m_pathFactor, m_path.PathPoints[x].Y / m_pathFactor);
            }
            return points;
        }

        /// <summary>
        /// Vertices of the 1 mm pin-point path, converted back to millimetres.
        /// </summary>
        public PointF[] GetSplinePinPath()
        {
            PointF[] points = new PointF[m_pinPointPath.PathPoints.Length];
            for (int x = 0; x < m_pinPointPath.PathPoints.Length; x++)
            {
                points[x] = new PointF(m_pinPointPath.PathPoints[x].X / m_pathFactor,
                                              m_pinPointPath.PathPoints[x].Y / m_pathFactor);
            }
            return points;
        }


        #endregion Update

        #region Dispose
        /// <summary>
        /// Releases both paths and nulls the fields, so a second call skips the disposal.
        /// </summary>
        public void Dispose()
        {
            if (m_path != null)
            {
                m_path.Dispose();
            }
            m_path = null;
            if (m_pinPointPath != null)
            {
                m_pinPointPath.Dispose();
            }
            m_pinPointPath = null;
        }
        #endregion Dispose
    }
}
