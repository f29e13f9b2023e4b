using System;
using System.Collections.Generic;
using System.Drawing;

namespace Talvovik.Common.Geometry
{
    /// <summary>
    /// This class is similar to OrganizedPointsCollection but with limited xy resolutions
    /// This class will be able to search nearby point alot faster due to the organized collection
    /// The basic structure is Rows X  Columns X --> is this points overlaps with input points defined by xresolution and yresolution
    /// </summary>
    public class OrganizedPointsGrid<T> : IDisposable
    {

        PointItem[] m_pointsGrid;
        BoundingBox m_box;
        double m_xResolution;
        double m_yResolution;
        int m_xCount;
        int m_yCount;
        int m_xLastIdx;
        int m_yLastIdx;
        int m_pointsAdded;


        /// <summary>
        /// Cells are laid out row by row, so a cell's index is row * m_xCount + column. Counts
        /// round up so the grid covers the whole box; for example, width 10 with resolution 3 gives
        /// 4 columns, and the last column reaches past Max.X.
        /// </summary>
        public OrganizedPointsGrid(BoundingBox box, double xResolution, double yResolution)
        {
            m_xResolution = xResolution;
            m_yResolution = yResolution;
            m_box = box;
            var width = box.Max.X - box.Min.X;
            var height = box.Max.Y - box.Min.Y;
            m_xCount = (int)Math.Ceiling(width / m_xResolution);
            m_yCount = (int)Math.Ceiling(height / m_yResolution);
            m_xLastIdx = m_xCount - 1;
            m_yLastIdx = m_yCount - 1;
            m_pointsGrid = new PointItem[m_xCount * m_yCount];
            for (int r = 0; r < m_yCount; r++)
            {
                for (int c = 0; c < m_xCount; c++)
                {
                    PointItem item = new PointItem();
                    item.xIdx = c;
                    item.yIdx = r;
                    m_pointsGrid[r * m_xCount + c] = item;
                }
            }
            
        }

        /// <summary>
        /// Points outside the box are dropped without error, so m_pointsAdded counts only the
        /// points that were stored.
        /// </summary>
        public void AddItem(Point3D point, T item)
        {
            if (m_box.Contains(point) == false)
                return;
            var pgrid = GetPointIndex(point.X, point.Y);
            // PointItem is a struct, so pitem is a copy of the array element.
            var pitem = m_pointsGrid[pgrid.X + m_xCount * pgrid.Y];
            if (pitem.Points == null)
                pitem.Points = new List<KeyValuePair<Point3D, T>>(10);
            pitem.Points.Add(new KeyValuePair<Point3D, T>(point, item));
            // The copy must be written back, or a list created just above would never reach the
            // grid.
            m_pointsGrid[pgrid.X + m_xCount * pgrid.Y] = pitem;
            m_pointsAdded += 1;
        }

        /// <summary>
        /// Results are appended to the caller's list and never cleared. The covered cells can
        /// extend past the query box, so each point is tested against the box again.
        /// </summary>
        public void Search(BoundingBox box, ref List<T> result)
        {
            if (m_box.Intersects(box) == false)
                return;
            // GetPointIndex clamps, so a query box that sticks out of the grid still scans only
            // valid cells.
            var minIdx = GetPointIndex(box.Min.X, box.Min.Y);
            var maxIdx = GetPointIndex(box.Max.X, box.Max.Y);
            for (int r = minIdx.Y; r <= maxIdx.Y; r++)
            {
                for (int c = minIdx.X; c <= maxIdx.X; c++)
                {
                    PointItem item = m_pointsGrid[r * m_xCount + c];
                    if (item.Points == null)
                        continue;
                    for (int i = 0; i < item.Points.Count; i++)
                    {
                        var pair = item.Points[i];
                        if (box.Contains(pair.Key))
                            result.Add(pair.Value);
                    }
                }
            }
        }

        //Here because there is a very very special case (like moving spots case) that this function would be usefull.
        //Normaly there is no need to make it public
        public List<KeyValuePair<Point3D, T>> GetElementsAt(Point position)
        {
            // Returns null for a cell that never received an item.
            return m_pointsGrid[position.X + m_xCount * position.Y].Points;
        }

        
        /// <summary>
        /// Gets the pixel indexes of x,y position. 
        /// A value that is outside the box will be clipped to the outer indexes. 
        /// </summary>
        public Point GetPointIndex(double x, double y)
        {
            // The value is clamped to 0 before the int cast truncates it, so the cast acts as a
            // floor. For example, Min.X 0, resolution 0.5 and x 1.2 give 2.4, so column 2; a point
            // exactly on Max falls into the last cell.
            int xIdx = (int)Math.Min(m_xLastIdx, Math.Max(0, (x - m_box.Min.X) / m_xResolution));
            int yIdx = (int)Math.Min(m_yLastIdx, Math.Max(0, (y - m_box.Min.Y) / m_yResolution));
            return new Point(xIdx, yIdx);
        }

        public void Dispose()
        {
            for (int r = 0; r < m_yCount; r++)
            {
                for (int c = 0; c < m_xCount; c++)
                {
                    // Clearing through the copied struct still empties the grid's list, because
                    // the copy holds the same list reference.
                    PointItem item = m_pointsGrid[r * m_xCount + c];
                    if (item.Points != null)
                    {
                        item.Points.Clear();
                        item.Points = null;
                    }
                }
            }
            m_pointsGrid = null;
        }

        private struct PointItem
        {
            internal List<KeyValuePair<Point3D, T>> Points;
            internal int xIdx;
            internal int yIdx;
        }
    }
}
