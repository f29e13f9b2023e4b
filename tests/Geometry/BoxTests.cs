/*
 * Checks BoundingBox and its composite, grid, height-banded, multi-resolution and cylinder
 * relatives against worked numbers. Covered are containment, overlap, plane, triangle and segment
 * tests, splitting, clipping, slicing, union, transforms, and which cells added points land in.
 * Each Fact builds its own boxes, so no state is shared between tests.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Talvovik.Common.Geometry;
using Xunit;

namespace Talvovik.Tests.Geometry
{
    /// <summary>Boxes and the cylinder.</summary>
    public class BoxTests
    {
        static Point3D P(double x, double y, double z)
        {
            return new Point3D(x, y, z);
        }

        [Fact]
        public void BoxGrowsContainsIntersectsAndSplits()
        {
            var box = new BoundingBox();
            Assert.True(box.IsEmpty);
            // The two points span min (-1,0,3) to max (1,2,5). That gives center (0,1,4), puts z 6
            // outside, and leaves eight distinct corners, since no side has zero length.
            // LeftFarTop is (min X, max Y, max Z).
            box.AddPoints(new Point3DList { P(1, 2, 3), P(-1, 0, 5) });
            Assert.True(box.Contains(P(0, 1, 4)));
            Assert.False(box.Contains(P(0, 1, 6)));
            Assert.Equal(P(0, 1, 4), box.Center);
            Assert.Equal(8, box.Points.Distinct().Count());
            Assert.Equal(P(-1, 2, 5), box.LeftFarTop);

            // The first box overlaps on x 0..1, y 1..2, z 4..5. The second only touches along the
            // plane x = 1, and the test expects that shared face not to count as an overlap.
            Assert.True(box.Intersects(new BoundingBox(P(0, 1, 4), P(3, 3, 9))));
            Assert.False(box.Intersects(new BoundingBox(P(1, 0, 3), P(2, 2, 5))));
            Assert.True(box.IntersectsSegment(P(0, 1, -10), P(0, 1, 10)));


            var unit = new BoundingBox(P(0, 0, 0), P(1, 1, 1));
            // With normal (0,0,1), an offset of -0.5 matches the plane z = 0.5, which cuts the
            // unit cube.
            Assert.True(unit.IntersectPlane(P(0, 0, 1), -0.5));
            // Index 5 holds the octant with the upper X half, lower Y half and upper Z half.
            var octants = unit.SplitToOctants();
            Assert.Equal(new BoundingBox(P(0.5, 0, 0.5), P(1, 0.5, 1)).ToString(), octants[5].ToString());
            Assert.Equal(2, unit.SplitOnYAxis(0.25).Count());

            // Clip keeps, on each axis, the larger min and the smaller max. Mins (0,0,0) and
            // (0.2,-1,0.1) give (0.2,0,0.1); maxes (1,1,1) and (2,0.6,2) give (1,0.6,1).
            unit.Clip(P(0.2, -1, 0.1), P(2, 0.6, 2));
            Assert.Equal(P(0.2, 0, 0.1), unit.Min);
            Assert.Equal(P(1, 0.6, 1), unit.Max);
            // The X results fit trimming 0.1 and 0.2 of the width 10 from the low and high ends: 0
            // + 1 = 1 and 10 - 2 = 8.
            var slice = new BoundingBox(P(0, 0, 0), P(10, 10, 1)).Slice(0.1f, 0.2f, 0, 0, 3, 5);
            Assert.Equal(1, slice.Min.X, 5);
            Assert.Equal(8, slice.Max.X, 5);
            Assert.Equal(-2, slice.Min.Z, 5);
        }

        [Fact]
        public void IntersectionTestsRejectWhatMissesTheBox()
        {
            var unit = new BoundingBox(P(0, 0, 0), P(1, 1, 1));
            // Offsets -5 and 5 match the planes z = 5 and z = -5, both outside the unit cube.
            Assert.False(unit.IntersectPlane(P(0, 0, 1), -5));
            Assert.False(unit.IntersectPlane(P(0, 0, 1), 5));

            var box = new BoundingBox(P(10, 10, 10), P(11, 11, 11));
            // The first triangle lies wholly inside the box at z 10.5. The second has every vertex
            // outside, but its base edge at z 10.5 runs x 9..12 through the box.
            Assert.True(box.IntersectTriangle(P(10.2, 10.2, 10.5), P(10.8, 10.2, 10.5), P(10.2, 10.8, 10.5)));
            Assert.True(box.IntersectTriangle(P(9, 10.5, 10.5), P(12, 10.5, 10.5), P(10.5, 10.5, 30)));
            // beyond the corner (11, 11): its bounding box overlaps, the triangle does not
            Assert.False(box.IntersectTriangle(P(11.8, 10.9, 10.5), P(10.9, 11.8, 10.5), P(11.8, 11.8, 10.5)));

            Assert.True(unit.IntersectsSegment(P(-1, 0.5, 0.5), P(2, 0.5, 0.5)));
            // crosses the X slab and the Y slab, but at different parts of the segment
            Assert.False(unit.IntersectsSegment(P(3.5, -1, 0.5), P(-1, 3.5, 0.5)));
            // This segment lies on a line that does hit the box, but it ends at x = 2, short of
            // it.
            Assert.False(unit.IntersectsSegment(P(2, 0.5, 0.5), P(3, 0.5, 0.5)));
        }

        [Fact]
        public void SliceZoomsBothEdgesAlikeAndUnionIgnoresEmptyBoxes()
        {
            // Expected: X and Y both grow from 0..10 to -1..11, the same amount at each end.
            var slice = new BoundingBox(P(0, 0, 0), P(10, 10, 1)).Slice(0.2f, 0.8f, 0.2f, 0.8f, 0.5f, 0.5f, 0, 10);
            Assert.Equal(-1, slice.Min.X, 5);
            Assert.Equal(11, slice.Max.X, 5);
            Assert.Equal(-1, slice.Min.Y, 5);
            Assert.Equal(11, slice.Max.Y, 5);

            var box = new BoundingBox(P(0, 0, 0), P(1, 1, 1));
            // The empty box adds no bounds. In the same way, the grid below takes its bounds only
            // from its one non-empty cell.
            box.Union(BoundingBox.Empty);
            Assert.Equal(P(0, 0, 0), box.Min);
            Assert.Equal(P(1, 1, 1), box.Max);
            var grid = new GridBoundingBox(new List<List<BoundingBox>> { new List<BoundingBox> { new BoundingBox(P(0, 0, 0), P(1, 1, 2)), new BoundingBox() } });
            Assert.Equal(P(0, 0, 0), grid.Min);
            Assert.Equal(P(1, 1, 2), grid.Max);
        }

        [Fact]
        public void InfiniteCompositeHasInfiniteChildren()
        {
            var composite = new BoundingBoxComposite(new[] { new RectangleF(0, 0, 10, 10) });
            composite.AddPoint(P(5, 5, 2));
            // After MakeInfinite, the cell holds points a million units above and below the one
            // point added.
            composite.MakeInfinite();
            Assert.True(composite.PointBoxes[0].Contains(P(5, 5, 1e6)));
            Assert.True(composite.PointBoxes[0].Contains(P(5, 5, -1e6)));
        }

        [Fact]
        public void BoxMirrorTransformMapsEachCorner()
        {
            var mirror = new MirrorTransformation { Shift = P(1, 2, 3), Transform = P(0.5, 0, 0) };
            IMirrorInvTransformation inverse = mirror.CalcInverse();
            var box = new BoundingBox(P(0, 0, 0), P(1, 1, 1)).Transform(inverse);
            // z = 1 maps to (x + 0.577, y, 1.155) and z = 0 stays; all shifted by (1, 2, 3)
            Assert.Equal(1, box.Min.X, 3);
            Assert.Equal(2 + 1 / System.Math.Sqrt(3), box.Max.X, 3);
            Assert.Equal(3 + 2 / System.Math.Sqrt(3), box.Max.Z, 3);
        }

        [Fact]
        public void CompositeGridAndHeightTerminatedBoxesRoutePointsToTheirCells()
        {
            var composite = new BoundingBoxComposite(new[] { new RectangleF(0, 0, 10, 10), new RectangleF(10, 0, 10, 10) });
            composite.AddPoint(P(5, 5, 2));
            composite.AddPoint(P(15, 5, 7));
            Assert.Equal(2, composite.PointBoxes[0].Max.Z);
            Assert.Equal(7, composite.PointBoxes[1].Min.Z);
            // The composite's Min is the per-axis minimum of the points, (5,5,2), not the
            // rectangles' corner (0,0).
            Assert.Equal(P(5, 5, 2), composite.Min);
            composite.Translate(P(0, 0, 1));
            Assert.Equal(3, composite.PointBoxes[0].Min.Z);
            // a cell that got no points takes no part in the slice
            var sparse = new BoundingBoxComposite(new[] { new RectangleF(0, 0, 10, 10), new RectangleF(10, 0, 10, 10) });
            sparse.AddPoint(P(5, 5, 2));
            sparse.SliceZ(4, 100);
            // 2 lowered by 4 gives -2.
            Assert.Equal(-2, sparse.Min.Z);

            var grid = new GridBoundingBox(new List<List<RectangleF>>
            {
                new List<RectangleF> { new RectangleF(0, 0, 1, 1), new RectangleF(0, 1, 1, 1) },
                new List<RectangleF> { new RectangleF(1, 0, 1, 1) }
            });
            // This matches the two cells in the first inner list.
            Assert.Equal(2, grid.GridYLenght);
            // x = 1 is the border of cells [0][0] and [1][0], and the point lands in both. Cell
            // [0][1], which covers y 1..2, gets nothing.
            grid.AddPoint(P(1, 0.5, 4));
            var cells = grid.GridBoxes;
            Assert.Equal(4, cells[0][0].Max.Z);
            Assert.Equal(4, cells[1][0].Max.Z);
            Assert.True(cells[0][1].IsEmpty);
            // a copy keeps the cells' rectangles and orientation, and a composite's copy its bounds
            var gridCopy = (GridBoundingBox)grid.Clone();
            // (0.5, 1.5) falls in cell [0][1] of the copy.
            gridCopy.AddPoint(P(0.5, 1.5, 6));
            Assert.Equal(6, gridCopy.GridBoxes[0][1].Max.Z);
            Assert.True(gridCopy.IsHorizontal);
            var compositeBase = new BoundingBoxCompositeBase<BoundingBox>(new List<BoundingBox> { new BoundingBox() });
            compositeBase.AddPoint(P(1, 2, 3));
            Assert.Equal(P(1, 2, 3), compositeBase.Clone().Max);

            var band = new HeightTerminatedBoundingBox(0, 10);
            band.AddPoint(P(1, 1, 5));
            // z 12 lies above the 0..10 band, so this point is not taken and Max.Z stays 5.
            band.AddPoint(P(2, 2, 12));
            Assert.Equal(5, band.Max.Z);

            var terminated = new HeightTerminatedCompositeBoundingBox(
                new List<List<RectangleF>> { new List<RectangleF> { new RectangleF(0, 0, 1, 1), new RectangleF(0, 1, 1, 1) } },
                new double[] { 0, 5 }, new double[] { 3, 9 });
            // The arrays read as bands 0..3 for the first cell and 5..9 for the second. z 4 is
            // outside both, so each cell keeps an empty box's extremes until z 2 falls inside the
            // first band.
            terminated.AddPoint(P(0.5, 0.5, 4));
            terminated.AddPoint(P(0.5, 1.5, 4));
            Assert.Equal(double.MinValue, terminated.PointBoxes[0].Max.Z);
            Assert.Equal(double.MaxValue, terminated.PointBoxes[1].Min.Z);
            terminated.AddPoint(P(0.5, 0.5, 2));
            Assert.Equal(2, terminated.PointBoxes[0].Max.Z);
            Assert.Equal(2, terminated.GridYLenght);

            var holder = new HolderMinHeightProvider(1) { HolderBoxs = new[] { new BoundingBox(P(0, 0, 0), P(2, 2, 6)) } };
            // (1,1) lies over the holder box, so it gets that box's top, 6. (3,1) lies outside it
            // and gets the default 1.
            Assert.Equal(6, holder.GetMinHeight(P(1, 1, 0)));
            Assert.Equal(1, holder.GetMinHeight(P(3, 1, 0)));
        }

        [Fact]
        public void RoundHolderKeepsTheCellsInsideTheCircleAtEachResolution()
        {
            var provider = new HolderMinHeightProvider(5);
            // The results fit a circle inscribed in the 100 × 100 rectangle, with center (50,50)
            // and radius 50. (3,3) is about 66.5 from the center and falls outside; (45,2) is
            // about 48.3 away and falls inside. Corner cells drop out, so fewer than 100 cells
            // remain.
            var holder = new BoundingCylinderMultiRes(new RectangleF(0, 0, 100, 100), 10, 10, provider, false, false, 0);
            Assert.False(holder.ContainsXY(new PointF(3, 3)));
            Assert.True(holder.ContainsXY(new PointF(50, 50)));
            Assert.True(holder.ContainsXY(new PointF(45, 2)));
            Assert.True(holder.PointBoxes.Length < 100);
            // At 2 × 2 each coarse cell is 50 × 50 and takes the provider's height 5. Index 2
            // covers x 50..100, y 0..50.
            var coarse = holder.GetBoxsByRes(2, 2);
            Assert.Equal(4, coarse.Length);
            Assert.All(coarse, b => Assert.Equal(5, b.Max.Z));
            Assert.Equal(new RectangleF(50, 0, 50, 50), coarse[2].ProjectToXYPlane());

            // an empty box among the boxes adds nothing
            var fromBoxes = new BoundingCylinderMultiRes(new[] { new BoundingBox(P(0, 0, 1), P(10, 10, 2)), new BoundingBox(), new BoundingBox(P(10, 0, 3), P(20, 10, 5)) });
            // The bounds span the non-empty boxes only: z 1..5 and, at one cell, the whole
            // (0,0,1)..(20,10,5).
            Assert.Equal(1, fromBoxes.Min.Z);
            Assert.Equal(5, fromBoxes.Max.Z);
            var whole = Assert.Single(fromBoxes.GetBoxsByRes(1, 1));
            Assert.Equal(P(0, 0, 1), whole.Min);
            Assert.Equal(P(20, 10, 5), whole.Max);
        }

        [Fact]
        public void CylinderContainsPointsWithinRadiusAndHeight()
        {
            // The third argument is the height and the fourth the radius, as the tall case below
            // shows. The points test the bottom (z -0.5), the top (z 1.5) and the side (2 off the
            // axis).
            var cylinder = new Cylinder(P(0, 0, 0), P(0, 0, 1), 1, 1);
            Assert.True(cylinder.Contains(P(0.5, 0, 0.5)));
            Assert.False(cylinder.Contains(P(0, 0, -0.5)));
            Assert.False(cylinder.Contains(P(0, 0, 1.5)));
            Assert.False(cylinder.Contains(P(2, 0, 0.5)));
            // 2 off the axis of a radius-1 cylinder of height 2, near its top
            var tall = new Cylinder(P(0, 0, 0), P(0, 0, 1), 2, 1);
            Assert.False(tall.Contains(P(2, 0, 0.2)));
            Assert.True(tall.Contains(P(0.9, 0, 0.2)));
        }
    }
}
