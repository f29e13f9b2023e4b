/*
 * Arranges composite children as a grid: the outer list holds rows and each inner list holds
 * cells. m_gridList[i][j] gives the XY rectangle of the cell box m_gridBoxes[i][j]. The same cell
 * objects also sit in m_pointBoxes, so the base class's emptying, inflating and translating reach
 * them. A point is added to every cell whose rectangle overlaps a small square around it.
 * HolderMinHeightProvider raises a default height to the tops of the holder boxes that cover a
 * point.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

namespace Talvovik.Common.Geometry
{
    public class GridBoundingBox : BoundingBoxComposite
    {
        protected List<List<RectangleF>> m_gridList;
        protected List<List<BoundingBox>> m_gridBoxes;

        public bool IsHorizontal { get; private set; }
        public int GridYLenght { get; protected set; }
        /// <summary>
        /// Returns cloned cells, so changes to the result do not reach the grid.
        /// </summary>
        public virtual List<List<BoundingBox>> GridBoxes {
            get
            {
                List<List<BoundingBox>> boxes = new List<List<BoundingBox>>();
                foreach (List<BoundingBox> pointBoxes in m_gridBoxes)
                {
                    List<BoundingBox> clonnedBoxes = new List<BoundingBox>();
                    foreach (BoundingBox pointBox in pointBoxes)
                    {
                        clonnedBoxes.Add((BoundingBox) pointBox.Clone());
                    }
                    boxes.Add(clonnedBoxes);
                }

                return boxes;
            }
        }

        /// <summary>
        /// RectangleF is a value type, so the returned rectangles are copies.
        /// </summary>
        public virtual List<List<RectangleF>> GridRects
        {
            get
            {
                List<List<RectangleF>> recs = new List<List<RectangleF>>();
                foreach (List<RectangleF> rectangleFs in m_gridList)
                {
                    List<RectangleF> clonnedRecs = new List<RectangleF>();
                    foreach (RectangleF rectangleF in rectangleFs)
                    {
                        clonnedRecs.Add(rectangleF);
                    }
                    recs.Add(clonnedRecs);
                }

                return recs;
            }
        }

        public GridBoundingBox(List<List<RectangleF>> recGrid)
            : this(recGrid, true)
        {
        }

        public GridBoundingBox(List<List<RectangleF>> recGrid, bool isHorizontal)
            : base(new List<BoundingBox>())
        {
            IsHorizontal = isHorizontal;
            m_pointBoxes = new List<BoundingBox>();
            // Only the outer list is copied; the row lists are shared with the caller. Cells start
            // empty.
            m_gridList = new List<List<RectangleF>>(recGrid);
            m_gridBoxes = new List<List<BoundingBox>>();
            GridYLenght = 0;
            foreach (List<RectangleF> rectangleFs in recGrid)
            {
                List<BoundingBox> boxes = new List<BoundingBox>();
                // GridYLenght ends as the length of the longest row, so rows of 3, 5 and 2 cells
                // give 5.
                GridYLenght = Math.Max(GridYLenght, rectangleFs.Count);
                foreach (RectangleF rectangleF in rectangleFs)
                {
                    BoundingBox boundingBox = new BoundingBox();
                    m_pointBoxes.Add(boundingBox);
                    boxes.Add(boundingBox);
                }
                m_gridBoxes.Add(boxes);
            }
        }

        /// <summary>
        /// Each cell is cloned and its rectangle is taken from its XY projection, and the outer
        /// bounds become the union of the non-empty cells. IsHorizontal stays false here.
        /// </summary>
        public GridBoundingBox(List<List<BoundingBox>> boxGrid) 
            : base(new List<BoundingBox>())
        {
            m_pointBoxes = new List<BoundingBox>();
            m_gridList = new List<List<RectangleF>>();
            m_gridBoxes = new List<List<BoundingBox>>();

            BoundingBox boundingBox = new BoundingBox();
            GridYLenght = 0;
            foreach (List<BoundingBox> pointBoxes in boxGrid)
            {
                List<BoundingBox> boxes = new List<BoundingBox>();
                List<RectangleF> recs = new List<RectangleF>();
                GridYLenght = Math.Max(GridYLenght, pointBoxes.Count);
                foreach (BoundingBox pointBox in pointBoxes)
                {
                    BoundingBox boundingClone = (BoundingBox) pointBox.Clone();
                    boundingBox.Union(boundingClone);
                    m_pointBoxes.Add(boundingClone);
                    boxes.Add(boundingClone);
                    recs.Add(boundingClone.ProjectToXYPlane());
                }

                m_gridBoxes.Add(boxes);
                m_gridList.Add(recs);
            }

            m_min = boundingBox.Min;
            m_max = boundingBox.Max;
        }

        /// <summary>
        /// Stores the lists by reference and sets neither the outer bounds nor IsHorizontal.
        /// </summary>
        protected GridBoundingBox(List<List<RectangleF>> recGrid, List<List<BoundingBox>> gridBoxes, List<BoundingBox> pointBoxes)
            : base(pointBoxes)
        {
            m_gridList = recGrid;
            m_gridBoxes = gridBoxes;
        }

        /// <summary>
        /// The grid is rebuilt from cloned cells, then the cells' rectangles, the orientation and the
        /// outer bounds are copied. This keeps the original bounds even if the cell union differs.
        /// </summary>
        protected GridBoundingBox(GridBoundingBox other)
            : this(other.GridBoxes)
        {
            m_gridList = other.GridRects;
            IsHorizontal = other.IsHorizontal;
            m_min = other.m_min;
            m_max = other.m_max;
        }

        public override IBoundingBox Clone()
        {
            return new GridBoundingBox(this);
        }

        protected override void AddPointInternal(Point3D p)
        {
            for (int i = 0; i < m_gridList.Count; i++)
            {
                for (int j = 0; j < m_gridList[i].Count; j++)
                {
                    // The point becomes a square of side 2e-4 centered on it, and IntersectsWith
                    // is strict, so a point up to 1e-4 outside a rectangle still counts. A cell
                    // ending at X 10 takes a point at X 10.00005, and a point on a shared edge
                    // goes into both cells.
                    if (m_gridList[i][j].IntersectsWith(new RectangleF((float)(p.X - 1e-4f), (float)(p.Y - 1e-4f), 2*1e-4f, 2*1e-4f)))
                    {
                        m_gridBoxes[i][j].AddPoint(p);
                    }
                }
            }
        }
    }

    public class JointBoundingBoxProps
    {
        public List<BoundingBox> JointBoundingBoxes;
        public Point3D Shift;
    }

    public class HolderMinHeightProvider
    {
        public BoundingBox[] HolderBoxs;
        public double MinHeight;

        /// <summary>
        /// Starts with no holder boxes, so GetMinHeight returns defaultHeight until HolderBoxs is
        /// set.
        /// </summary>
        public HolderMinHeightProvider(double defaultHeight)
        {
            HolderBoxs = new BoundingBox[0];
            MinHeight = defaultHeight;
        }

        /// <summary>
        /// Each holder whose XY range contains the point can raise the result to its top Z. With
        /// MinHeight 5 and covering holders topped at 8 and 3, the result is 8.
        /// </summary>
        public double GetMinHeight(Point3D p)
        {
            double minHeight = MinHeight;
            foreach (BoundingBox holderBox in HolderBoxs)
            {
                if (holderBox.ContainsXY(p))
                {
                    minHeight = Math.Max(holderBox.Max.Z, minHeight);
                }
            }

            return minHeight;
        }
    }
}
