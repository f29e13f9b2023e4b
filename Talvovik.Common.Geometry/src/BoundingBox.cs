/*
 * Represents an axis-aligned box by the Min and Max corners held in BoundingBoxBase. It adds
 * growth by points and boxes, inward clipping, corner and center access, fractional slicing and
 * intersection tests. A new box starts empty with inverted corners, so the first AddPoint sets
 * both corners. The plain box has no children, so its hook overrides are empty and the base class
 * does all the work. IntersectTriangle chains three tests: bounding box overlap, IntersectPlane
 * and nine edge axes. IntersectsSegment narrows one parameter range through RaySlabIntersect on
 * each axis.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

namespace Talvovik.Common.Geometry
{
    public class BoundingBox : BoundingBoxBase
    {
        public BoundingBox()
        {
            MakeEmpty();
        }

        /// <summary>
        /// Corners are stored as given; nothing reorders them if a min exceeds its max.
        /// </summary>
        public BoundingBox(Point3D min, Point3D max)
        {
            m_min = min;
            m_max = max;
        }

        public BoundingBox(BoundingBox box)
        {
            m_min.X = box.Min.X;
            m_min.Y = box.Min.Y;
            m_min.Z = box.Min.Z;
            m_max.X = box.Max.X;
            m_max.Y = box.Max.Y;
            m_max.Z = box.Max.Z;
        }

        /// <summary>
        /// Each read builds a new instance, so callers may change the result.
        /// </summary>
        public static BoundingBox Empty
        {
            get
            {
                BoundingBox boundingBox = new BoundingBox();
                boundingBox.MakeEmpty();
                return boundingBox;
            }
        }

        /// <summary>
        /// Spans float.MinValue to float.MaxValue on every axis.
        /// </summary>
        public static BoundingBox Infinite
        {
            get
            {
                BoundingBox boundingBox = new BoundingBox();
                boundingBox.MakeInfinite();
                return boundingBox;
            }
        }

        /// <summary>
        /// A plain box has no children to update, so emptying, making infinite and inflating are
        /// done entirely by the base class.
        /// </summary>
        protected override void MakeEmptyInternal()
        {
        }

        protected override void MakeInfiniteInternal()
        {
        }

        protected override void InflateInternal(double value)
        {
        }

        public override IBoundingBox Clone()
        {
            return new BoundingBox(this);
        }

        /// <summary>
        /// An empty list leaves the box unchanged.
        /// </summary>
        public virtual void AddPoints(Point3DList list)
        {
            foreach (Point3D p in list)
            {
                this.AddPoint(p);
            }
        }

        /// <summary>
        /// Grows this box to cover both corners of the other box. An empty box adds nothing.
        /// </summary>
        public void Union(BoundingBox box)
        {
            if (box.IsEmpty)
                return;
            AddPoint(box.Min);
            AddPoint(box.Max);
        }

        /// <summary>
        /// Clipping only moves bounds inward. With X from 0 to 10, ClipX(2, 20) gives 2 to 10, and
        /// a range that misses the box leaves min above max.
        /// </summary>
        public void Clip(Point3D leftCloseBottom, Point3D rightFarTop)
        {
            ClipX(leftCloseBottom.X, rightFarTop.X);
            ClipY(leftCloseBottom.Y, rightFarTop.Y);
            ClipZ(leftCloseBottom.Z, rightFarTop.Z);
        }

        public void ClipX(double minX, double maxX)
        {
            if (minX > Min.X)
                m_min.X = minX;
            
            if (maxX < Max.X)
                m_max.X = maxX;
        }

        public void ClipY(double minY, double maxY)
        {
            if (minY > Min.Y)
                m_min.Y = minY;

            if (maxY < Max.Y)
                m_max.Y = maxY;
        }

        public void ClipZ(double minZ, double maxZ)
        {
            if (minZ > Min.Z)
                m_min.Z = minZ;

            if (maxZ < Max.Z)
                m_max.Z = maxZ;
        }

        #region All points access

        /// <summary>
        /// Left and Right mean min and max X, Close and Far mean min and max Y, and Bottom and Top
        /// mean min and max Z.
        /// </summary>
        public Point3D LeftCloseBottom
        {
            get
            {
                return new Point3D(Min.X, Min.Y, Min.Z);
            }
        }

        public Point3D LeftCloseTop
        {
            get
            {
                return new Point3D(Min.X, Min.Y, Max.Z);
            }
        }

        public Point3D LeftFarBottom
        {
            get
            {
                return new Point3D(Min.X, Max.Y, Min.Z);
            }
        }

        public Point3D LeftFarTop
        {
            get
            {
                return new Point3D(Min.X, Max.Y, Max.Z);
            }
        }

        public Point3D RightCloseBottom
        {
            get
            {
                return new Point3D(Max.X, Min.Y, Min.Z);
            }
        }

        public Point3D RightCloseTop
        {
            get
            {
                return new Point3D(Max.X, Min.Y, Max.Z);
            }
        }

        public Point3D RightFarBottom
        {
            get
            {
                return new Point3D(Max.X, Max.Y, Min.Z);
            }
        }
        public Point3D RightFarTop
        {
            get
            {
                return new Point3D(Max.X, Max.Y, Max.Z);
            }
        }

        /// <summary>
        /// Corners are listed with X changing slowest and Z fastest.
        /// </summary>
        public Point3D[] Points
        {
            get
            {
                return new Point3D[] 
                {
                    LeftCloseBottom, 
                    LeftCloseTop, 
                    LeftFarBottom, 
                    LeftFarTop, 
                    RightCloseBottom, 
                    RightCloseTop, 
                    RightFarBottom, 
                    RightFarTop,
                };
            }
        }

        public Point3D[] BottomPoints
        {
            get
            {
                return new Point3D[] 
                {
                    LeftCloseBottom, 
                    LeftFarBottom, 
                    RightCloseBottom, 
                    RightFarBottom
                };
            }
        }

        public Point3D[] TopPoints
        {
            get
            {
                return new Point3D[] 
                {
                    LeftCloseTop, 
                    LeftFarTop, 
                    RightCloseTop, 
                    RightFarTop
                };
            }
        }

        public Point3D Center
        {
            get
            {
                return GetCenter(Points);
            }
        }

        public Point3D BottomCenter
        {
            get
            {
                return GetCenter(BottomPoints);
            }
        }

        public Point3D TopCenter
        {
            get
            {
                return GetCenter(TopPoints);
            }
        }

        /// <summary>
        /// Takes the mean of the given points. For the eight corners this is the box midpoint, and
        /// for four bottom or top corners it is the middle of that face.
        /// </summary>
        Point3D GetCenter(Point3D[] points)
        {
            double x = 0;
            double y = 0;
            double z = 0;
            foreach (Point3D point in points)
            {
                x += point.X;
                y += point.Y;
                z += point.Z;
            } 

            return new Point3D(x / points.Length, y / points.Length, z / points.Length);
        }

        #endregion All points access

        /// <summary>
        /// xFrom and xTo are fractions of the X range, and each zoom then pushes both edges out by
        /// zoom times the sliced width. X from 0 to 10 with fractions 0.2 and 0.6 gives 2 to 6, and
        /// xZoom 0.5 widens that to 0 to 8.
        /// </summary>
        public BoundingBox Slice(float xFrom, float xTo, float yFrom, float yTo, float xZoom, float yZoom, float minHeight, float maxHeight)
        {
            float fxMin = (float)(Max.X * xFrom + Min.X * (1 - xFrom));
            float fxMax = (float)(Max.X * xTo + Min.X * (1 - xTo));
            float fyMin = (float)(Max.Y * yFrom + Min.Y * (1 - yFrom));
            float fyMax = (float)(Max.Y * yTo + Min.Y * (1 - yTo));

            // Both edges are zoomed from the unzoomed pair, so min and max move alike.
            float zoomedXMin = fxMin * (1 + xZoom) - fxMax * xZoom;
            fxMax = fxMax * (1 + xZoom) - fxMin * xZoom;
            fxMin = zoomedXMin;
            float zoomedYMin = fyMin * (1 + yZoom) - fyMax * yZoom;
            fyMax = fyMax * (1 + yZoom) - fyMin * yZoom;
            fyMin = zoomedYMin;
            
            float fzMin = (float)Min.Z;
            float fzMax = (float)Max.Z;

            // Z is not cut by fraction; instead its height is clamped by SliceZ to the given
            // limits.
            SliceZ(ref fzMin, ref fzMax, minHeight, maxHeight);

            return new BoundingBox(new Point3D(fxMin, fyMin, fzMin), new Point3D(fxMax, fyMax, fzMax));
        }

        /// <summary>
        /// xFromMin is the fraction cut from the low side and xFromMax the fraction cut from the
        /// high side. X from 0 to 10 with 0.1 and 0.2 gives 1 to 8.
        /// </summary>
        public BoundingBox Slice(float xFromMin, float xFromMax, float yFromMin, float yFromMax, float minHeight, float maxHeight)
        {
            float fxMin = (float)((Max.X - Min.X) * xFromMin + Min.X);
            float fxMax = (float)(Max.X - (Max.X - Min.X) * xFromMax);
            float fyMin = (float)((Max.Y - Min.Y) * yFromMin + Min.Y);
            float fyMax = (float)(Max.Y - (Max.Y - Min.Y) * yFromMax);
            float fzMin = (float)Min.Z;
            float fzMax = (float)Max.Z;

            SliceZ(ref fzMin, ref fzMax, minHeight, maxHeight);

            return new BoundingBox(new Point3D(fxMin, fyMin, fzMin), new Point3D(fxMax, fyMax, fzMax));
        }

        /// <summary>
        /// Applies the same fractional cut as Slice to Z as well, with no height limit.
        /// </summary>
        public BoundingBox Slice3DBox(float xFromMin, float xFromMax, float yFromMin, float yFromMax, float zFromMin, float zFromMax)
        {
            float fxMin = (float)((Max.X - Min.X) * xFromMin + Min.X);
            float fxMax = (float)(Max.X - (Max.X - Min.X) * xFromMax);
            float fyMin = (float)((Max.Y - Min.Y) * yFromMin + Min.Y);
            float fyMax = (float)(Max.Y - (Max.Y - Min.Y) * yFromMax);
            float fzMin = (float)((Max.Z - Min.Z) * zFromMin + Min.Z);
            float fzMax = (float)(Max.Z - (Max.Z - Min.Z) * zFromMax);

            return new BoundingBox(new Point3D(fxMin, fyMin, fzMin), new Point3D(fxMax, fyMax, fzMax));
        }

        /// <summary>
        /// Cuts X and Y like the other Slice overloads and keeps the Z range unchanged.
        /// </summary>
        public BoundingBox Slice(float xFromMin, float xFromMax, float yFromMin, float yFromMax)
        {
            float fxMin = (float)((Max.X - Min.X) * xFromMin + Min.X);
            float fxMax = (float)(Max.X - (Max.X - Min.X) * xFromMax);
            float fyMin = (float)((Max.Y - Min.Y) * yFromMin + Min.Y);
            float fyMax = (float)(Max.Y - (Max.Y - Min.Y) * yFromMax);
            float fzMin = (float)Min.Z;
            float fzMax = (float)Max.Z;
            
            return new BoundingBox(new Point3D(fxMin, fyMin, fzMin), new Point3D(fxMax, fyMax, fzMax));
        }

        /// <summary>
        /// Collects the eight transformed corners into a new empty box, so the result is the
        /// axis-aligned box around them.
        /// </summary>
        public BoundingBox Transform(IMirrorInvTransformation mit)
        {
            BoundingBox res = new BoundingBox();

            res.AddPoint(LeftCloseBottom * mit);
            res.AddPoint(LeftCloseTop * mit);
            res.AddPoint(LeftFarBottom * mit);
            res.AddPoint(LeftFarTop * mit);
            res.AddPoint(RightCloseBottom * mit);
            res.AddPoint(RightCloseTop * mit);
            res.AddPoint(RightFarBottom * mit);
            res.AddPoint(RightFarTop * mit);

            return res;
        }

        public RectangleF ProjectToXYPlane()
        {
            return new RectangleF((float)Min.X, (float)Min.Y, (float)(Max.X - Min.X), (float)(Max.Y - Min.Y));
        }

        public override string ToString()
        {
            return String.Format("Min: {0}, Max: {1}", Min, Max);
        }

        /// <summary>
        /// return true if boxes on the Y axis, one of them are bigger the result true,
        /// if boxes are equal the result false
        /// </summary>
        public bool IsIntersectOnYAxis(BoundingBox otherBox)
        {
            // Both Y ranges become rectangles with the same X and unit width, so only Y overlap
            // decides. RectangleF.IntersectsWith uses strict comparisons, so ranges that only
            // touch do not count.
            RectangleF rect1 = new RectangleF(0, (float)otherBox.Min.Y, 1, (float)(otherBox.Max.Y - otherBox.Min.Y));
            RectangleF rect2 = new RectangleF(0, (float)Min.Y, 1, (float)(Max.Y - Min.Y));

            return rect1.IntersectsWith(rect2) &&
                   (!GeometryUtils.IsFloatsEqual(Min.Y, otherBox.Min.Y) ||
                    !GeometryUtils.IsFloatsEqual(Max.Y, otherBox.Max.Y));
        }

        /// <summary>
        /// The comparisons are strict on all three axes, so boxes that only share a face do not
        /// intersect.
        /// </summary>
        public bool Intersects(BoundingBox box)
        {
            return (box.Max.X > Min.X && box.Min.X < Max.X) &&
                   (box.Max.Y > Min.Y && box.Min.Y < Max.Y) &&
                   (box.Max.Z > Min.Z && box.Min.Z < Max.Z);
        }

        /// <summary>
        /// Split box to two parts on Y axis.
        /// Result boints are equal if spliting point is bigger then Max.Y of Min.Y of box
        /// </summary>
        public IEnumerable<BoundingBox> SplitOnYAxis(double splitYValue)
        {
            List<BoundingBox> resultBoxs = new List<BoundingBox>();
            // The split value must lie strictly inside the Y range and not within tolerance of
            // either bound. Otherwise the list holds this same instance, not a copy.
            if (splitYValue > Min.Y && !GeometryUtils.IsFloatsEqual(Min.Y, splitYValue) &&
                splitYValue < Max.Y && !GeometryUtils.IsFloatsEqual(Max.Y, splitYValue))
            {
                resultBoxs.Add(new BoundingBox(Min, new Point3D(Max.X, splitYValue, Max.Z)));
                resultBoxs.Add(new BoundingBox(new Point3D(Min.X, splitYValue, Min.Z), Max));
            }
            else
            {
                resultBoxs.Add(this);
            }

            return resultBoxs;
        }


        /// <summary>
        /// Returns an array with the 8 newly created boxes.
        /// </summary>
        public BoundingBox[] SplitToOctants()
        {
            // A box has 3 coordinates: X,Y,Z
            BoundingBox[] boxes = new BoundingBox[8];
            // Each child is half as large on every axis. The index is i*4 + j*2 + k, so i = 1, j =
            // 0, k = 1 fills slot 5, with its min at Min plus the X and Z half sizes.
            Point3D sizes = new Point3D((Max.X - Min.X) / 2, (Max.Y - Min.Y) / 2,
                                        (Max.Z - Min.Z) / 2);
            // X dimension
            for (int i = 0; i < 2; i++)
            {
                // Y dimension
                for (int j = 0; j < 2; j++)
                {
                    // Z dimention
                    for (int k = 0; k < 2; k++)
                    {
                        // In total - 8 possible combinations to split by
                        int idx = (i * 2 + j) * 2 + k;
                        // Create a new box only if it hasn't been created yet
                        if (boxes[idx] == null)
                        {
                            Point3D childMin = new Point3D(Min.X + i * sizes.X,
                                                            Min.Y + j * sizes.Y,
                                                            Min.Z + k * sizes.Z);
                            Point3D childMax = childMin + sizes;

                            boxes[idx] = new BoundingBox(childMin, childMax);
                        }
                    }
                }
            }
            // Together the eight children cover the box, with neighbours sharing faces.
            return boxes;
        }

        /// <summary>
        /// Tests the plane normal·x + dist = 0 by comparing the signed value s at the box center
        /// with the box's projected radius r along the normal. For a box from 0 to 2 on every axis
        /// and normal (0,0,1), dist -1 gives s 0 and r 1, so the result is true. dist -3 gives s
        /// -2, so the result is false. A plane touching only a face gives false.
        /// </summary>
        public bool IntersectPlane(Point3D normal, double dist)
        {
            Point3D boxCenter = (Min + Max) * 0.5;
            Point3D e = (Max - Min) * 0.5;

            double r = e.X * Math.Abs(normal.X) + e.Y * Math.Abs(normal.Y) +
                       e.Z * Math.Abs(normal.Z);
            double s = (boxCenter * normal) + dist;

            return (s - r < 0) && (s + r > 0);
        }


        /// <summary>
        /// Check Triangle intersect with current box
        /// </summary>
        public bool IntersectTriangle(Point3D p1, Point3D p2, Point3D p3)
        {
            // Runs a separating axis test: first the triangle's bounds against the box, then the
            // triangle's plane, then nine axes formed by crossing each edge with each unit axis.
            // Collinear points give a zero normal, for which IntersectPlane returns false.
            bool result = false;
            BoundingBox bb = new BoundingBox();
            bb.AddPoint(p1);
            bb.AddPoint(p2);
            bb.AddPoint(p3);
            if (bb.Intersects(this))
            {
                Point3D e0 = p2 - p1;
                Point3D e1 = p3 - p2;
                Point3D faceNormal = e0.Cross(e1);
                // d places the plane through p1, so any point x on it satisfies faceNormal·x + d =
                // 0.
                double d = -(faceNormal * p1);
                if (IntersectPlane(faceNormal, d))
                {

                    Point3D e2 = p1 - p3;
                    Point3D halfSize = (Max - Min) * 0.5;
                    Point3D center = (Max + Min) * 0.5;
                    Point3D[] es = { e0, e1, e2 };
                    Point3D[] us = { new Point3D(1, 0, 0), new Point3D(0, 1, 0), new Point3D(0, 0, 1)};
                    for (int i = 0; i < 3; i++)
                    {
                        for (int j = 0; j < 3; j++)
                        {
                            double min = double.MaxValue;
                            double max = double.MinValue;
                            // The vertex projections give an interval on axis eu, while the box
                            // covers -rad to rad on it. Disjoint intervals on any of the nine axes
                            // prove there is no intersection.
                            Point3D eu = es[i].Cross(us[j]);
                            double dotProd = eu * (p1 - center);
                            min = Math.Min(dotProd, min);
                            max = Math.Max(dotProd, max);
                            dotProd = eu * (p2 - center);
                            min = Math.Min(dotProd, min);
                            max = Math.Max(dotProd, max);
                            dotProd = eu * (p3 - center);
                            min = Math.Min(dotProd, min);
                            max = Math.Max(dotProd, max);

                            double rad = halfSize.X * Math.Abs(eu.X) + halfSize.Y * Math.Abs(eu.Y) + halfSize.Z * Math.Abs(eu.Z);
                            // The projections are taken from the box center.
                            if (min > rad || max < -rad)
                            {
                                return false;
                            }
                        }
                    }
                    result = true;
                }
            }
            return result;
        }

        bool RaySlabIntersect(double slabmin, double slabmax, double raystart, double rayend, ref double tmin, ref double tmax)
        {
            // Narrows the segment parameter range tmin to tmax against one axis slab. For a start
            // of 0, an end of 10 and a slab from 2 to 4, the range 0 to 1 becomes 0.2 to 0.4.
            double g = rayend - raystart;
            // A segment parallel to the slab leaves tmin and tmax unchanged, and the code only
            // checks that its start lies within the slab.
            if (Math.Abs(g) < 1e-9f)
            {
                // ray is parallel
                if (raystart < slabmin || raystart > slabmax)// parallel and outside the slab
                    return false;
                return true;// parallel and inside the slab
            }
            double dmin = (slabmin - raystart) / g;
            double dmax = (slabmax - raystart) / g;

            // For a segment running toward lower values, entry and exit swap. Start 10, end 0 and
            // a slab from 2 to 4 give 0.8 and 0.6, which are swapped to 0.6 and 0.8.
            if (dmin > dmax)
            {
                double tx = dmin;
                dmin = dmax;
                dmax = tx;
            }
            tmin = Math.Max(tmin, dmin);
            tmax = Math.Min(tmax, dmax);
            // Equality counts, so a segment touching a slab at a single parameter still passes.
            return tmin <= tmax;


        }

        public bool IntersectsSegment(Point3D start, Point3D end)
        {
            // The parameter range inside the box is narrowed axis by axis; the segment hits the box
            // only where all three slabs overlap.
            double tmin = 0, tmax = 1;
            if (!RaySlabIntersect(Min.X, Max.X, start.X, end.X, ref tmin, ref tmax))
                return false;

            if (!RaySlabIntersect(Min.Y, Max.Y, start.Y, end.Y, ref tmin, ref tmax))
                return false;

            if (!RaySlabIntersect(Min.Z, Max.Z, start.Z, end.Z, ref tmin, ref tmax))
                return false;
            return true;
        }
    }
}
