using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Talvovik.Common.Geometry;
using Xunit;

namespace Talvovik.Tests.Geometry
{
    /// <summary>Splines, their regions and scan planning (GDI+ under Xvfb).</summary>
    public class SplineTests
    {
        static readonly PointF[] Straight = { new PointF(0, 0), new PointF(10, 0), new PointF(20, 0), new PointF(30, 0) };

        [Fact]
        public void CardinalSplinePassesThroughItsPointsAndMeasuresArcs()
        {
            var spline = new CardinalSpline(Straight);
            Assert.Equal(3, spline.MaxParameter);
            Assert.Equal(new PointF(20, 0), spline.CalcPoint(2));
            Assert.Equal(0, spline.CalcDerivative(1.5f).Y, 4);
            Assert.Equal(new PointF(0, -1), spline.GetNormalVector(1.5f));
            Assert.Equal(30, spline.CalcLength(200), 2);
            Assert.Equal(10, spline.CalcLength(1, 2, 200), 2);
            Assert.Equal(1.5, spline.GetClosestTime(new PointF(15, 3)), 3);
            Assert.Equal(1.5, spline.GetTimeByLength(1, 2, 5, false), 2);
            Assert.Equal(-1, spline.GetTimeByLength(1, 2, 11, false));
            // points a step length apart, also where a step ends on a segment boundary
            var path = new CardinalSpline(Straight.Concat(new[] { new PointF(40, 0) }).ToArray()).GetPathLengthBased(2.8f).ToArray();
            for (int i = 1; i < path.Length - 1; i++)
                Assert.InRange(path[i].X - path[i - 1].X, 2.3, 3.3);

            spline.UpdatePinPoint(3, new PointF(30, 10));
            Assert.Equal(new PointF(30, 10), spline.CalcPoint(3));
            Assert.Equal(new PointF(30, 10), spline.GetPoints()[3]);

            var parabola = new PolynomialXY(new PointF(1, 0), new PointF(2, 0), new PointF(3, 4));
            Assert.Equal(new PointF(11, 4), parabola.GetPoint(2));
            Assert.Equal(new PointF(6, 0), parabola.GetDerivative().GetPoint(2));
            Assert.Equal(5, new PolynomialXY(new PointF(3, 4), new PointF(0, 0)).GetArcLength(0, 1, 100), 3);
        }

        [Fact]
        public void CardinalSplineLengthToTimeAndPinPointUpdatesMatchAFreshSpline()
        {
            var spline = new CardinalSpline(Straight);
            Assert.Equal(1.5, spline.ConvertLengthMmToTime(5, 1), 1);

            var points = new[] { new PointF(0, 0), new PointF(10, 0), new PointF(20, 5), new PointF(30, 0), new PointF(40, 0) };
            var moved = new CardinalSpline(points);
            moved.UpdatePinPoint(1, new PointF(10, 8));
            points[1] = new PointF(10, 8);
            var fresh = new CardinalSpline(points);
            foreach (float u in new[] { 0.5f, 1.5f, 2.5f, 3.5f })
            {
                Assert.Equal(fresh.CalcPoint(u).X, moved.CalcPoint(u).X, 4);
                Assert.Equal(fresh.CalcPoint(u).Y, moved.CalcPoint(u).Y, 4);
            }
        }

        [Fact]
        public void CurvesInterpolateTheirControlPoints()
        {
            var line = Enumerable.Range(0, 5).Select(i => new Point3D(i, 0, 0)).ToArray();
            var catmullRom = new CatmullRom(line);
            Assert.Equal(4, catmullRom.MaxParam);
            Assert.Equal(new Point3D(1.5, 0, 0), catmullRom.GetPoint(1.5));
            Assert.Equal(line[4], catmullRom.GetPoint(7));
            Assert.Equal(2.5, catmullRom.GetClosestTime(new Point3D(2.5, 1, 0)), 2);

            var bSpline = new UniformBSpline { ControlPoints = line };
            // on equally spaced collinear control points the curve runs at unit speed, one behind t
            Assert.Equal(1.5, bSpline.GetPoint(2.5).X, 9);
            Assert.Equal(2.25, bSpline.GetPoint(3.25).X, 9);
            // the last span joins the one before it
            Assert.Equal(bSpline.GetPoint(5 - 1e-9).X, bSpline.GetPoint(5).X, 6);
            Assert.True(bSpline.GetPoint(5.5).X > bSpline.GetPoint(5).X);

            Assert.Equal(new Point3D(6, 3, 1), new PolynomialXYZ(new Point3D(1, 0, 0), new Point3D(1, 1, 0), new Point3D(0, 1, 1)).GetPoint(2));

            var bumped = line.Select(p => p).ToArray();
            bumped[2] = new Point3D(2, 7, 0);
            var smooth = new ApproximateCurve(new[] { 0, 4 }, bumped);
            // point 1 averages 7 neighbours of which only the bump is off the line; point 2 then sees the smoothed point 1
            Assert.Equal(1.0, bumped[1].Y, 9);
            Assert.Equal(8.0 / 7, bumped[2].Y, 9);
            Assert.Equal(line[4], smooth.GetPoint(4));
            Assert.Equal(line[0], smooth.GetPoint(0));
            Assert.Equal((bumped[2].Y + bumped[3].Y) / 2, smooth.GetPoint(2.5).Y, 9);
        }

        [Fact]
        public void SplineBoxContainsItsWidenedPathAndFollowsEdits()
        {
            var box = new BoundingBoxSpline(Straight, 4);
            Assert.True(box.ContainsXY(new PointF(15, 1.5f)));
            Assert.False(box.ContainsXY(new PointF(15, 3)));
            Assert.True(box.Contains(new Point3D(25, -1, 100)));
            box.AddPoint(new Point3D(10, 0, 6));
            Assert.Equal(6, box.GetMaxZ(1));

            box.ExpendSplineEnd(new PointF(40, 0));
            Assert.True(box.ContainsXY(new PointF(38, 0)));
            box.ExpendSplineBeginning(new PointF(-10, 0));
            Assert.Equal(6, box.PinPoints.Length);
            Assert.True(box.ContainsXY(new PointF(-8, 0)));

            box.TrimSpline(2, 4);
            Assert.Equal(new[] { new PointF(10, 0), new PointF(20, 0), new PointF(30, 0) }, box.PinPoints);
            Assert.Equal(6, box.GetMaxZ(0));
            Assert.False(box.ContainsXY(new PointF(0, 0)));

            box.Shift(new PointF(0, 10));
            Assert.True(box.ContainsXY(new PointF(20, 10)));
            Assert.False(box.ContainsXY(new PointF(20, 0)));
            box.AddPoint(new Point3D(20, 10, 8));
            Assert.Equal(8, box.GetMaxZ(1));
            var closest = box.GetClosestPointOnSplinePath(new PointF(20, 13));
            Assert.InRange(closest.Y, 9.4, 10.6);
            Assert.InRange(closest.X, 10, 30);
            Assert.All(box.GetSplinePath(), p => Assert.InRange(p.Y, 7.9, 12.1));

            // a segment holds only the part of the region between its spline times
            var tall = new BoundingBoxSpline(Straight, 4, 9, 2);
            Assert.Equal(9, tall.GetMaxZ(0));
            Assert.Equal(2, tall.GetMinZ(3));
            // the pin path is the 1 mm wide one
            Assert.All(tall.GetSplinePinPath(), p => Assert.InRange(p.Y, -0.6, 0.6));

            var segment = new BoundingBoxSplineSegment(Straight, 4) { MinSegmentTime = 1, MaxSegmentTime = 2 };
            Assert.True(segment.ContainsXY(new PointF(15, 1)));
            Assert.False(segment.ContainsXY(new PointF(15, 3)));
            Assert.False(segment.ContainsXY(new PointF(25, 1)));
            box.Dispose();
        }

        [Fact]
        public void DrawingUtilsBuildPolygonsAndScanRectangles()
        {
            using (var region = DrawingUtils.GetSplinePolygon(Straight, 4))
            {
                Assert.True(region.IsVisible(new PointF(15, 1)));
                Assert.False(region.IsVisible(new PointF(15, 5)));
            }
            using (var path = DrawingUtils.CreatePath(Straight, 4))
            {
                Assert.True(DrawingUtils.IsPolygonContains(new PointF(15, 1), path));
                Assert.False(DrawingUtils.IsPolygonContains(new PointF(15, 5), path));
            }
            Assert.True(DrawingUtils.IsPointBetween2Points(new PointF(5, 4), new PointF(0, 0), new PointF(10, 0), 1));
            Assert.False(DrawingUtils.IsPointBetween2Points(new PointF(5, 8), new PointF(0, 0), new PointF(10, 0), 1));

            // GDI+ regions are kept at whole units, so the scan grid is laid in tenths of a mm
            var wide = Straight.Select(p => new PointF(p.X * 10, p.Y * 10)).ToArray();
            var lines = DrawingUtils.GetSplineRectsLines(wide, 40, 10);
            var rects = DrawingUtils.GetSplineRects(wide, 40, 10);
            Assert.Equal(lines.Sum(l => l.Count), rects.Count);
            // the band is 40 * 1.1 wide around y = 0: every column holds one rectangle of that height
            Assert.Equal(30, lines.Count);
            Assert.All(rects, r => { Assert.InRange(r.Height, 43, 46); Assert.InRange(r.Top, -23, -21); });

            var a = new RichPoint3D(new Point3D(0, 0, 0), 0, p => new PointF((float)p.X * 2, (float)p.Y * 2), true);
            var b = new RichPoint3D(new Point3D(10, 0, 4), 1, p => new PointF((float)p.X * 2, (float)p.Y * 2), true);
            var c = new RichPoint3D(new Point3D(5, 0, 0), 2, p => new PointF((float)p.X * 2, (float)p.Y * 2), true);
            // halfway along the screen line is halfway along the 3D segment
            var onLine = DrawingUtils.GetPointOnLine(c, a, b);
            Assert.Equal(5, onLine.X, 9);
            Assert.Equal(2, onLine.Z, 9);
        }

        [Fact]
        public void ScanPlanningCostsRegionsAndSteepPaths()
        {
            using (var region = new Region(new RectangleF(0, 0, 10, 20)))
            {
                var sequence = new List<List<RectangleF>>();
                var grid = new List<RectangleF>();
                SplineSegmentation.CalculateLineScanSequence(region, 1, sequence, grid, 5);
                Assert.Equal(10, sequence.Count);
                Assert.All(sequence, column => Assert.Equal(new[] { 20f }, column.Select(r => r.Height)));
                Assert.Equal(200, grid.Count);
                Assert.Equal(new RectangleF(1, 19, 1, 1), grid[20]);
                Assert.Equal(100, SplineSegmentation.CalculateScanTime(region, 1, 2, 5), 3);
            }
            // a vertical path 10 long, 2 wide, scanned by lines 1 wide: two passes
            Assert.Equal(20, SplineSegmentation.GetDistanceByLines(new[] { new PointF(0, 0), new PointF(0, 10) }, 1, 2, 5), 3);
            // a shallow path 200 long in a band 40 wide, scanned by lines 10 wide: 20 columns 40 high
            Assert.InRange(SplineSegmentation.GetDistanceByLines(new[] { new PointF(0, 0), new PointF(100, 0), new PointF(200, 0) }, 10, 40, 5), 780, 820);
        }
    }
}
