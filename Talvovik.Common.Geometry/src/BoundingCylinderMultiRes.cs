/*
 * Approximates a round footprint as a grid of XY cells over a rectangle, each cell a child box
 * with its own Z range. GetBoxMoltiResRects builds the grid column by column; constructors then
 * fill heights, from a HolderMinHeightProvider or from given boxes, and may drop cells against a
 * circle centred on the rectangle. GetBoxsByRes resamples the cells onto a coarser grid over the
 * same rectangle by merging each cell's Z range into the coarse cells it overlaps.
 * UpdateBoundingBox and RemoveBoxsInRange edit cells in place, and ContainsXY is true when any
 * remaining cell contains the point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace Talvovik.Common.Geometry
{
    public class BoundingCylinderMultiRes : BoundingBoxComposite
    {
        /// <summary>
        /// The rectangle the grid was built over; the coarse grid in GetBoxsByRes and the circle in
        /// RemoveBoxsFromCorners are both derived from it.
        /// </summary>
        private RectangleF m_boundingBoxSize;

        public BoundingCylinderMultiRes(RectangleF boundingBoxSize, int hiResMatrixRows, int hiResMatrixCols, HolderMinHeightProvider provider, bool removeOnlyLeftCorners, bool inverse, float edgePercentSize)
                                            : base(GetBoxMoltiResRects(boundingBoxSize, hiResMatrixRows, hiResMatrixCols))
        {
            m_boundingBoxSize = boundingBoxSize;

            foreach (BoundingBox pointBox in m_pointBoxes)
            {
                // Each cell's Z range takes in the height the provider gives at the cell's Max
                // corner; the added point lies on the cell's own XY corner.
                pointBox.AddPoint(new Point3D(pointBox.Max.X, pointBox.Max.Y, provider.GetMinHeight(pointBox.Max)));
            }
            // The composite's own Z range collapses to the single value provider.MinHeight,
            // independent of the per-cell heights.
            m_min.Z = provider.MinHeight;
            m_max.Z = m_min.Z;

            RemoveBoxsFromCorners(removeOnlyLeftCorners, inverse, edgePercentSize);
        }

        public BoundingCylinderMultiRes(RectangleF boundingBoxSize, int hiResMatrixRows, int hiResMatrixCols)
                                            : base(GetBoxMoltiResRects(boundingBoxSize, hiResMatrixRows, hiResMatrixCols))
        {
            m_boundingBoxSize = boundingBoxSize;
        }

        /// <summary>
        /// m_boundingBoxSize becomes the XY extent of the non-empty given boxes. Grid cells and
        /// points are taken only from those; an empty box adds nothing.
        /// </summary>
        public BoundingCylinderMultiRes(BoundingBox[] boundingBoxs)
                                            : base(GetBoxMoltiResRects(boundingBoxs))
        {
            BoundingBox outerBox = new BoundingBox();
            for (int i = 0; i < boundingBoxs.Length; i++)
            {                
                if (boundingBoxs[i].IsEmpty)
                    continue;
                outerBox.AddPoint(boundingBoxs[i].Min);
                outerBox.AddPoint(boundingBoxs[i].Max);
                AddPoint(boundingBoxs[i].Min);
                AddPoint(boundingBoxs[i].Max);
            }
            m_boundingBoxSize = outerBox.ProjectToXYPlane();

        }

        public BoundingCylinderMultiRes(BoundingCylinderMultiRes other)
                                            : base(other)
        {
            m_boundingBoxSize = other.m_boundingBoxSize;
        }

        /// <summary>
        /// gets Minimum avaiable resolution
        /// if number is too big it returns the full resolution
        /// </summary>
        public BoundingBox[] GetBoxsByRes(int lowResMatrixRows, int lowResMatrixCols)
        {
            // Negative sizes are clamped to 0, which yields a grid with no cells and so an empty
            // result.
            lowResMatrixRows = Math.Max(0, lowResMatrixRows);
            lowResMatrixCols = Math.Max(0, lowResMatrixCols);

            // The coarse grid covers the same rectangle, so a 40-by-40 grid resampled at 4 by 4
            // folds blocks of fine cells into each coarse cell.
            BoundingCylinderMultiRes boundingCylinderMultiRes = new BoundingCylinderMultiRes(m_boundingBoxSize, lowResMatrixRows, lowResMatrixCols);

            foreach (var box in m_pointBoxes)
            {
                if (!box.IsEmpty)
                {
                    boundingCylinderMultiRes.AddBoundingBox(box);
                }
            }
            // Only the coarse cells are returned; the temporary composite is not kept.
            return boundingCylinderMultiRes.PointBoxes;
        }

        /// <summary>
        /// removes the given box from corners,
        /// </summary>
        /// <param name="removeOnlyLeftCorners">if true removes and void txd col only from the left size corners of the box</param>
        private void RemoveBoxsFromCorners(bool removeOnlyLeftCorners, bool inverse, float edgePercentSize)
        {
            // The circle is centred on the rectangle with radius half its width; the height is not
            // used. Without inverse, cells that do not touch the circle are removed, leaving a
            // disc of cells; with inverse the radius shrinks by edgePercentSize (width 10 and 0.2
            // give 4) and cells touching that smaller circle are removed, leaving a ring.
            PointF center = new PointF(m_boundingBoxSize.X + m_boundingBoxSize.Width / 2.0f,
                                      m_boundingBoxSize.Y + m_boundingBoxSize.Height / 2.0f);

            double radius = inverse ? m_boundingBoxSize.Width / 2.0f * (1 - edgePercentSize) : m_boundingBoxSize.Width / 2.0f;

            for (int i = 0; i < m_pointBoxes.Count; i++)
            {
                if (!m_pointBoxes[i].IsEmpty)
                {
                    // Reads as (flag and Min.X > center.X) or not flag: with removeOnlyLeftCorners
                    // set, only cells starting to the right of the centre's X are candidates;
                    // otherwise every cell is.
                    if (removeOnlyLeftCorners && m_pointBoxes[i].Min.X > center.X || !removeOnlyLeftCorners)
                    {
                        if ((!inverse) && (!IsCircleContainsBoundingBox(m_pointBoxes[i], center, radius)) ||
                             (inverse) && (IsCircleContainsBoundingBox(m_pointBoxes[i], center, radius)))
                        {
                            // Decrementing i makes the loop revisit the index the next cell has
                            // shifted into.
                            m_pointBoxes.RemoveAt(i--);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes each non-empty cell whose XY projection overlaps removeRange.
        /// RectangleF.IntersectsWith uses strict comparisons, so a cell sharing only an edge stays,
        /// while the Contains check also catches zero-area cells lying inside the range.
        /// </summary>
        public void RemoveBoxsInRange(RectangleF removeRange)
        {
            for (int i = 0; i < m_pointBoxes.Count; i++)
            {
                if (!m_pointBoxes[i].IsEmpty)
                {
                    RectangleF currentRange = m_pointBoxes[i].ProjectToXYPlane();
                    if (removeRange.IntersectsWith(currentRange) || removeRange.Contains(currentRange))
                    {
                        m_pointBoxes.RemoveAt(i--);
                    }
                }
            }
        }

        private bool IsCircleContainsPoint(Point3D p, PointF center, double radius)
        {
            PointF loc = new PointF((float)p.X, (float)p.Y);

            return GeometryUtils.DistanceBetweenTwoPoints(loc, center) <= radius;
        }

        private bool IsCircleContainsBoundingBox(IBoundingBox box, PointF center, double radius)
        {
            // True when the cell's XY rectangle overlaps the circle at all, not only when it lies
            // wholly inside it.
            return isCircleIntersectsRectangleF(center, radius, new RectangleF((float)box.Min.X,
                                                                              (float)box.Min.Y,
                                                                              (float)(box.Max.X - box.Min.X),
                                                                              (float)(box.Max.Y - box.Min.Y)
                                                                              ));
        }

        private bool isCircleIntersectsRectangleF(PointF center, double radius, RectangleF rect)
        {
            PointF circleDistance = new PointF();

            // Folds the circle centre into one quadrant by taking per-axis distances to the
            // rectangle centre. Too far on either axis means no overlap; then within the half-size
            // on either axis means overlap; otherwise the nearest corner decides. Example: a
            // 2-by-2 rectangle centred at (3,3) and a circle at (0,0) with radius 2 give distances
            // 3 and 3, pass the first two tests, fail the next two, and the corner distance
            // squared 8 exceeds 4, so false.
            circleDistance.X = Math.Abs(center.X - (rect.X) - rect.Width / 2);
            circleDistance.Y = Math.Abs(center.Y - (rect.Y) - rect.Height / 2);

            if (circleDistance.X > (rect.Width / 2 + radius)){ return false; }
            if (circleDistance.Y > (rect.Height / 2 + radius)){ return false; }

            if (circleDistance.X <= (rect.Width / 2)){ return true; } 
            if (circleDistance.Y <= (rect.Height / 2)){ return true; }

            var cornerDistance_sq = Math.Pow((circleDistance.X - rect.Width / 2), 2) +
                                 Math.Pow((circleDistance.Y - rect.Height / 2), 2);

            return (cornerDistance_sq <= Math.Pow(radius, 2));
        }
        
        private static RectangleF[] GetBoxMoltiResRects(BoundingBox[] boundingBoxs)
        {
            // Empty boxes are dropped, so the cell count can be smaller than the input length.
            List<RectangleF> rectangles = new List<RectangleF>();
            foreach (var b in boundingBoxs)
            {
                if (!b.IsEmpty)
                {
                    rectangles.Add(b.ProjectToXYPlane());
                }
            }
            return rectangles.ToArray();
        }

        /// <summary>
        /// Gets the arry of RectangleF that represents the given boundingBoxSize
        /// in the specipied resulotion
        /// </summary>
        public static RectangleF[] GetBoxMoltiResRects(RectangleF boundingBoxSize, int hiResMatrixRows, int hiResMatrixCols)
        {
            // Cells are emitted column by column, so cell (col,row) sits at index col*rows+row.
            // Example: a 10-by-4 rectangle at the origin with 2 rows and 5 columns gives 2-by-2
            // cells, and index 7 is column 3, row 1, at (6,2). With 0 rows or columns the loops do
            // not run and the array is empty.
            float colSizeStep = boundingBoxSize.Width / hiResMatrixCols;
            float rowSizeStep = boundingBoxSize.Height / hiResMatrixRows;

            List<RectangleF> rectangleboundingBoxs = new List<RectangleF>();

            for (int col = 0; (col < (hiResMatrixCols)); col++)
            {
                for (int row = 0; (row < (hiResMatrixRows)); row++)
                {
                    float XLoc = colSizeStep * col + boundingBoxSize.X;
                    float YLoc = rowSizeStep * row + boundingBoxSize.Y;

                    RectangleF rectanglePointBox = new RectangleF(XLoc, YLoc, colSizeStep, rowSizeStep);

                    rectangleboundingBoxs.Add(rectanglePointBox);
                }
            }

            return rectangleboundingBoxs.ToArray();
        }

        public override IBoundingBox Clone()
        {
            return new BoundingCylinderMultiRes(this);
        }

        public void UpdateBoundingBox(IBoundingBox boundingBox)
        {            
            // Sets rather than extends cell heights: a cell whose Max or Min Z is infinite, or any
            // cell overlapping the box in XY, takes the box's Max or Min Z. Empty input is
            // ignored.
            if (boundingBox.IsEmpty)
            {
                return;
            }
            BoundingBox outerBox = new BoundingBox(boundingBox.Min, boundingBox.Max);
            RectangleF outerBoundingBox = outerBox.ProjectToXYPlane();

            for (int i = 0; i < m_pointBoxes.Count; i++)
            {
                Point3D maxP = m_pointBoxes[i].Max;
                Point3D minP = m_pointBoxes[i].Min;

                bool isModefied = false;

                bool intersects = outerBoundingBox.IntersectsWith(m_pointBoxes[i].ProjectToXYPlane());

                if (GeometryUtils.IsInfinity((float)maxP.Z) | intersects)
                {
                    maxP.Z = boundingBox.Max.Z;
                    isModefied = true;
                }
                if (GeometryUtils.IsInfinity((float)minP.Z) | intersects)
                {
                    minP.Z = boundingBox.Min.Z;
                    isModefied = true;
                }
                if (isModefied)
                {
                    // The edited corners are written back as a new box for the cell.
                    m_pointBoxes[i] = new BoundingBox(minP, maxP);
                }
            }        
        }


        public override bool ContainsXY(PointF p)
        {
            bool contains = false;
            // Checks every cell without stopping early; true if at least one contains the point.
            foreach (BoundingBoxBase b in m_pointBoxes)
            {
                contains |= b.ContainsXY(p);
                
            }
            return contains;
        }

        private void AddBoundingBox(IBoundingBox boundingBox)
        {
            // Extends, rather than replaces, the Z range of each overlapping cell by adding points
            // at the cell's Max XY corner with the box's Max and Min Z, so the cell's XY extent
            // stays as it was.
            if (!boundingBox.IsEmpty)
            {
                BoundingBox outerBox = new BoundingBox(boundingBox.Min, boundingBox.Max);
                RectangleF outerBoundingBox = outerBox.ProjectToXYPlane();

                for (int i = 0; i < m_pointBoxes.Count; i++)
                {
                    Point3D maxP = m_pointBoxes[i].Max;
                    Point3D minP = m_pointBoxes[i].Min;

                    bool intersects = outerBoundingBox.IntersectsWith(m_pointBoxes[i].ProjectToXYPlane());

                    if (intersects)
                    {                        
                       m_pointBoxes[i].AddPoint(new Point3D(maxP.X, maxP.Y, boundingBox.Max.Z));
                       m_pointBoxes[i].AddPoint(new Point3D(maxP.X, maxP.Y, boundingBox.Min.Z));
                    }
                }
            }
            // The composite's own bounds take in both corners of the box.
            AddPoint(boundingBox.Max);
            AddPoint(boundingBox.Min);

        }
    }
}
