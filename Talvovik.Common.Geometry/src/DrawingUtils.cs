/*
 * Turns a run of points into a widened spline outline and answers geometric questions about it.
 * ResetPath fits a cardinal curve through the points and widens it with a pen of the given width.
 * CreatePath and GetSplinePolygon wrap that result in a new GraphicsPath or Region, and
 * GetSplineRectsLines passes the region to SplineSegmentation to be cut into rows of rectangles.
 * IsPointBetween2Points builds a widened segment and tests a point against it with the even-odd
 * crossing test in IsPolygonContains. GetPointOnLine maps a position measured on screen onto the
 * matching 3D segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Talvovik.Common.Geometry
{
    public static class DrawingUtils
    {
        #region static fields

        public static readonly object SyncObj = new object();
        public static readonly float PATH_FACTOR = 10.0f;
        public static readonly Graphics GraphicsDevice = Graphics.FromHwnd(new IntPtr(0));
        #endregion 

        /// <summary>
        /// Returns without touching the path when any point has a NaN coordinate, so CreatePath
        /// then hands back an empty path; otherwise old figures are cleared and the curve is
        /// rebuilt.
        /// </summary>
        public static void ResetPath(GraphicsPath path, PointF[] points, float width)
        {
            // check validity of points - sometimes happens: NaN points: 
            bool shouldRecalc = true;
            foreach (PointF point in points)
            {
                // float.Equals, unlike ==, treats NaN as equal to NaN, so this test does catch NaN
                // coordinates.
                if (point.X.Equals(float.NaN) || point.Y.Equals(float.NaN))
                {
                    shouldRecalc = false;
                    break;
                }
            }

            if (!shouldRecalc)
                return;

            path.Reset();

            path.AddCurve(points);

            //check if points repeat themself
            if ((points.Length == 2) && (points[0] == points[1]))
                return; 

            // Widen replaces the curve with its outline at the pen width, so the path encloses an
            // area; an OutOfMemoryException from it is swallowed. Two coinciding points skip this
            // step and keep the bare curve.
            try
            {
                using (Pen pen = new Pen(Brushes.Black, width))
                    path.Widen(pen);
            }
            catch (OutOfMemoryException)
            {
                // path is too small (mostly the fault of the shape's points that concentrate too much)
            }
        }

        public static GraphicsPath CreatePath(PointF[] points, float width)
        {
            GraphicsPath newPath = new GraphicsPath();
            ResetPath(newPath, points, width);
            return newPath;
        }

        /// <summary>
        /// Scales every point and the width by factor, so point (2, 3) with width 1.5 and factor 10
        /// becomes (20, 30) with width 15.
        /// </summary>
        public static Region GetSplinePolygon(PointF[] points, float width, float factor)
        {
            PointF[] factoredPoints = new PointF[points.Length];
            for(int i=0; i<points.Length; i++)
                factoredPoints[i]= new PointF(points[i].X* factor, points[i].Y* factor);
            return GetSplinePolygon(factoredPoints, width * factor);
        }

        public static Region GetSplinePolygon(PointF[] points, float width)
        {
            // Uniting an emptied region with the path gives exactly the path's filled area; the
            // caller owns the returned region and must dispose it.
            Region reg = new Region();
            reg.MakeEmpty();

            using (GraphicsPath path = CreatePath(points, width))
            {
                reg.Union(path);
            }

            return reg;
        }

        /// <summary>
        /// Even-odd test: each edge that crosses the horizontal line through pt to the right of pt
        /// flips Contains, so an odd count means inside. Points outside the bounding box return
        /// false at once.
        /// </summary>
        public static bool IsPolygonContains(PointF pt, GraphicsPath polygon)
        {
            bool Contains = false;
            PointF[] TestPolygon = polygon.PathPoints;
            Int32 TestPointCount = polygon.PointCount;

            if (polygon.GetBounds().Contains(pt))
            {
                // j trails i and starts at the last vertex, so the closing edge from last to first
                // is tested too.
                for (int i = 0, j = TestPointCount - 1; i < TestPointCount; j = i++)
                {
                    // The half-open range counts a vertex lying on the line for only one of its
                    // two edges, and it ensures the two Y values differ, so the division below is
                    // never by zero.
                    if (((TestPolygon[i].Y <= pt.Y) && (pt.Y < TestPolygon[j].Y)) ||
                        ((TestPolygon[j].Y <= pt.Y) && (pt.Y < TestPolygon[i].Y)))
                    {
                        if (pt.X < ((TestPolygon[j].X - TestPolygon[i].X) * (pt.Y -
                            TestPolygon[i].Y) / (TestPolygon[j].Y - TestPolygon[i].Y) + TestPolygon[i].X))
                        {
                            Contains = !Contains;
                        }
                    }
                }
            }
            return Contains;
        }

        public static List<List<RectangleF>> GetSplineRectsLines(PointF[] splinePoints, float WidthScan, float lineWidth)
        {
            return GetSplineRectsLines(splinePoints, WidthScan, lineWidth, 1.1f);
        }

        /// <summary>
        /// Widens by WidthScan times factor, so width 10 with the default 1.1 becomes 11; the
        /// region is disposed once SplineSegmentation has filled contoursAndLines.
        /// </summary>
        public static List<List<RectangleF>> GetSplineRectsLines(PointF[] splinePoints, float WidthScan, float lineWidth, float factor)
        {
            List<List<RectangleF>> contoursAndLines = new List<List<RectangleF>>();
            List<RectangleF> contourRects = new List<RectangleF>();
            List<RectangleF> contourIntersectedRects = new List<RectangleF>();

            using (var reg = GetSplinePolygon(splinePoints, WidthScan * factor))
            {
                SplineSegmentation.CalculateLineScanSequence(reg, lineWidth, 
                    contoursAndLines, contourIntersectedRects, 5);
            }

            return contoursAndLines;
        }

        public static List<RectangleF> GetSplineRects(PointF[] splinePoints, float WidthScan, float lineWidth)
        {
            List<RectangleF> splineRects = new List<RectangleF>();
            foreach (List<RectangleF> line in GetSplineRectsLines(splinePoints, WidthScan, lineWidth))
            {
                foreach (RectangleF rect in line)
                {
                    splineRects.Add(rect);
                }
            }
            return splineRects;
        }

        /// <summary>
        /// The segment is widened to the larger of 10 times factor and the points' vertical gap:
        /// with factor 2 the base is 20, but a Y gap of 35 makes it 35.
        /// </summary>
        public static bool IsPointBetween2Points(PointF currentPoint, PointF firstPoint, PointF secondPoint, int factor)
        {
            int lineWidth = 10 * factor;

            float yDistance = Math.Abs(firstPoint.Y - secondPoint.Y);
            using (GraphicsPath pathCentralLine =
                        DrawingUtils.CreatePath(new PointF[] { firstPoint, secondPoint },
                        (lineWidth < yDistance) ? yDistance : lineWidth))
            {
                return DrawingUtils.IsPolygonContains(currentPoint, pathCentralLine);
            }
        }

        /// <summary>
        /// Takes currentPoint's screen distance from firstPoint as a fraction of the screen segment
        /// and walks that fraction along the 3D segment. Screen distances 30 and 120 give 0.25, so
        /// on a 3D segment of length 8 the result lies 2 units from firstPoint.
        /// </summary>
        public static Point3D GetPointOnLine(RichPoint3D currentPoint, RichPoint3D firstPoint, RichPoint3D secondPoint)
        {
            double distFromFirstPointOnScreen =
                GeometryUtils.DistanceBetweenTwoPoints(firstPoint.PointScreen, currentPoint.PointScreen);
            double scanLineDistanceOnScreen = GeometryUtils.DistanceBetweenTwoPoints(firstPoint.PointScreen,
                                                                                        secondPoint.PointScreen);
            double ratio = distFromFirstPointOnScreen / scanLineDistanceOnScreen;

            double distance = GeometryUtils.DistanceBetweenTwoPoints(firstPoint.Point, secondPoint.Point);
            double distanceFromFirst = distance * ratio;
            Point3D unitVector = new Point3D( 
                                    (secondPoint.Point.X - firstPoint.Point.X) / distance, 
                                    (secondPoint.Point.Y - firstPoint.Point.Y) / distance, 
                                    (secondPoint.Point.Z - firstPoint.Point.Z) / distance
                                    ); 

            return new Point3D(firstPoint.Point.X + distanceFromFirst * unitVector.X,
                                    firstPoint.Point.Y + distanceFromFirst * unitVector.Y,
                                    firstPoint.Point.Z + distanceFromFirst * unitVector.Z);
        }
    }
}
