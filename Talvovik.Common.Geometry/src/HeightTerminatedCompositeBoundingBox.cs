/*
 * Builds a grid of height-limited boxes, one per rectangle of recGrid, each with its own Z limits.
 * The boxes are put into both the flat list and the per-column lists, so both hold the same
 * objects. The limits are read from minZ and maxZ in column order, so both arrays need at least as
 * many entries as there are rectangles.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Talvovik.Common.Geometry
{
    public class HeightTerminatedCompositeBoundingBox : GridBoundingBox
    {
        #region CTOR
        public HeightTerminatedCompositeBoundingBox(List<List<RectangleF>> recGrid, double[] minZ, double[] maxZ)
            : base(recGrid, new List<List<BoundingBox>>(), new List<BoundingBox>())
        {
            m_pointBoxes = new List<BoundingBox>();
            m_gridList = new List<List<RectangleF>>(recGrid);
            m_gridBoxes = new List<List<BoundingBox>>();

            // zIndex runs down each column and then on to the next. Example: with columns of 2 and
            // 3 rectangles, the first column takes entries 0 and 1, and the second takes 2, 3 and
            // 4.
            int zIndex = 0;
            foreach (var column in recGrid)
            {
                // GridYLenght is the longest column, as in GridBoundingBox.
                GridYLenght = Math.Max(GridYLenght, column.Count);
                List<BoundingBox> yGridBoxes = new List<BoundingBox>();
                foreach (RectangleF rect in column)
                {
                    // X and Y come from the rectangle. Z starts at double.MaxValue for the minimum
                    // and double.MinValue for the maximum, an empty extent.
                    HeightTerminatedBoundingBox pointBox = new HeightTerminatedBoundingBox(new Point3D(rect.Left, rect.Top, double.MaxValue),
                                                                                           new Point3D(rect.Right, rect.Bottom, double.MinValue),
                                                                                           minZ[zIndex], maxZ[zIndex]);
                    m_pointBoxes.Add(pointBox);
                    yGridBoxes.Add(pointBox);
                    zIndex++;
                }
                m_gridBoxes.Add(yGridBoxes);
            }
        }
        #endregion
    }
}
