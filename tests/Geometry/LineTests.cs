using System.Drawing;
using System.Linq;
using Talvovik.Common.Geometry;
using Xunit;

namespace Talvovik.Tests.Geometry
{
    /// <summary>Lines, clipping, flood fill, angle ranges, transformations, screen points.</summary>
    public class LineTests
    {
        static Point3D P(double x, double y)
        {
            return new Point3D(x, y, 0);
        }

        [Fact]
        public void LinesAndSegmentsIntersectAndTellSides()
        {
            var rising = new Line(P(0, 1), P(2, 5));
            Assert.Equal(2, rising.Equation.B, 9);
            Assert.Equal(1, rising.Equation.A, 9);
            Assert.Equal(3, rising.Equation.GetX(7), 9);
            Assert.True(rising.IsPointOnLine(P(10, 21)));
            var falling = new Line(P(0, 4), P(4, 0));
            var crossing = LineIntersectionUtils.Intersect(rising, falling);
            Assert.True(crossing.Intersected);
            Assert.Equal(1, crossing.IntersectionPoint.X, 9);
            Assert.Equal(3, crossing.IntersectionPoint.Y, 9);

            var segment = new Segment(P(0, 1), P(2, 5));
            Assert.Null(segment.GetPointForX(3));
            Assert.Equal(P(1, 3), segment.GetPointForY(3).Value);
            Assert.False(LineIntersectionUtils.Intersect(segment, new Segment(P(3, 0), P(4, 1))).Intersected);
            Assert.True(LineIntersectionUtils.IntersectWithX(rising, 4).Intersected);
            var across = LineIntersectionUtils.Intersect(new Line(P(0, 2), P(5, 2)), new Line(P(3, 0), P(3, 5)));
            Assert.True(across.Intersected);
            Assert.Equal(P(3, 2), across.IntersectionPoint);
            Assert.Equal(P(3, 2), LineIntersectionUtils.Intersect(new Segment(P(3, 0), P(3, 5)), new Segment(P(0, 2), P(5, 2))).IntersectionPoint);

            var perpendicular = LineIntersectionUtils.GetPerpendicularToLineInX(rising, 1);
            Assert.Equal(-0.5, perpendicular.Equation.B, 9);
            Assert.Equal(P(1, 3), perpendicular.P1);
            Assert.Equal(P(1, 3), new Line(P(1, 3), 45).P2);
            Assert.Equal(2, new Line(P(1, 3), 45).Equation.A, 6);
            Assert.Equal(1, new Line(P(0, 0), 45).Equation.GetY(1), 6);

            Assert.Equal(1, LineIntersectionUtils.IsIntersects(P(0, 0), P(1, 0), P(0, 1), P(5, 2)));
            Assert.Equal(0, LineIntersectionUtils.IsIntersects(P(0, 0), P(1, 0), P(0, 1), P(5, -2)));
            Assert.Equal(0, LineIntersectionUtils.IsIntersects(P(0, 0), P(1, 0), P(3, 0), P(5, 2)));
        }

        [Fact]
        public void LiangBarskyFindsWhereASegmentEntersARectangle()
        {
            var range = new RectangleF(0, 0, 10, 10);
            var entering = LiangBarskyClipping.Clip(new PointF(-10, 5), new PointF(10, 5), range, 0.5f);
            Assert.True(entering.Intersected);
            Assert.Equal(0.5, entering.IntersectionPoint.X, 5);
            Assert.Equal(5, entering.IntersectionPoint.Y, 5);
            var inside = LiangBarskyClipping.Clip(new PointF(2, 2), new PointF(4, 2), range, 1);
            Assert.Equal(3, inside.IntersectionPoint.X, 5);
            var dot = LiangBarskyClipping.Clip(new PointF(3, 4), new PointF(3, 4), range, 0.5f);
            Assert.True(dot.Intersected);
            Assert.Equal(new Point3D(3, 4, 0), dot.IntersectionPoint);
            Assert.False(LiangBarskyClipping.Clip(new PointF(-10, 15), new PointF(10, 15), range, 0.5f).Intersected);
            Assert.False(LiangBarskyClipping.Clip(new PointF(-10, -5), new PointF(5, -20), range, 0.5f).Intersected);
        }

        [Fact]
        public void FloodFillFillsTheConnectedAreaWithinTolerance()
        {
            // 5 x 3, a wall of 9 at x = 2 but for a gap in row 2
            var map = new float[5, 3];
            for (int y = 0; y < 2; y++)
                map[2, y] = 9;
            map[4, 0] = 0.5f;
            var filler = new QueueLinearFloodFiller(map) { FillValue = 7, Tolerance = 0.2f, FillDiagonally = false };
            filler.FloodFill(new Point(0, 0));
            Assert.Equal(7, map[1, 1]);
            Assert.Equal(9, map[2, 0]);
            Assert.Equal(7, map[2, 2]);
            Assert.Equal(7, map[4, 1]);
            Assert.Equal(0.5f, map[4, 0]);

            var row = new float[6, 1];
            new QueueLinearFloodFiller(row) { FillValue = 1 }.FloodFill(new Point(3, 0));
            Assert.Equal(new float[] { 1, 1, 1, 1, 1, 1 }, row.Cast<float>());
        }

        [Fact]
        public void AngleRangesWrapPastFullCircle()
        {
            var wrapping = new AngleRangeComposite(350, 10);
            Assert.Equal(2, wrapping.AngleRangeList.Count);
            Assert.True(wrapping.Contains(355));
            Assert.True(wrapping.Contains(5));
            Assert.False(wrapping.Contains(180));
            Assert.False(wrapping.Contains(10));
            var acrossZero = new AngleRangeComposite(340, 25);
            Assert.True(new[] { 0, 0.05, 359.95 }.All(acrossZero.Contains));
            Assert.True(wrapping.Contains(new AngleRangeComposite(5, 20)));
            Assert.False(wrapping.Contains(new AngleRangeComposite(20, 340)));
            Assert.True(new AngleRange(10, 20).Contains(new AngleRange(0, 30)));

            var angle = new Angle2D { DegX = 90, RadY = System.Math.PI };
            Assert.Equal(System.Math.PI / 2, angle.RadX, 12);
            Assert.Equal("(90.00000, 180.00000)", angle.ToString());
        }

        [Fact]
        public void MirrorInverseAndOrientations()
        {
            var mirror = new MirrorTransformation { LensDistanceMax = 4, Shift = P(1, 2), Transform = new Point3D(0.5, 0, 1) };
            var inverse = mirror.CalcInverse();
            Assert.Equal(4, inverse.LensDistanceMax);
            Assert.Equal(P(1, 2), inverse.Shift);
            Assert.Equal(0.57735, inverse.Transform.X, 5);
            Assert.Equal(0, inverse.Transform.Y, 9);
            Assert.Equal(1.1547, inverse.Transform.Z, 4);
            // a point at depth 2 moves 2 * tan(30 degrees) sideways and is scaled in depth
            Point3D mapped = new Point3D(0, 0, 2) * inverse;
            Assert.Equal(1 + 2 * 0.57735, mapped.X, 4);
            Assert.Equal(2 * 1.1547, mapped.Z, 4);

            Assert.True(Orientation.Identity.isIdentity());
            Assert.True(new Orientation(OrientationReference.Empty.AbsoluteOrigin, new Point3D(0, 0, 1), 0).isIdentity());
            Assert.False(new Orientation(Point3D.Empty, new Point3D(1, 0, 0), 0).isIdentity());
            var turned = new Orientation(new Orientation(P(1, 1), new Point3D(0, 0, 1), 30));
            Assert.Equal(30, turned.RotationAngle);
            Assert.False(turned.isIdentity());
        }

        [Fact]
        public void RichPointProjectsThroughItsDelegate()
        {
            var point = new RichPoint3D(new Point3D(1, 2, 3), 4, p => new PointF((float)(p.X * 10), (float)(p.Y * -10)), true);
            Assert.Equal(new PointF(10, -20), point.PointScreen);
            var copy = (RichPoint3D)point.Clone();
            copy.Point = new Point3D(2, 2, 0);
            Assert.Equal(new PointF(20, -20), copy.PointScreen);
            Assert.Equal(4, copy.VertexIdx);
            Assert.Equal(new Point3D(1, 2, 3).ToString(), point.ToString());
        }
    }
}
