/*
 * Turns 2D shapes into column scan segments and estimates their scan length or time.
 * CalculateLineScanSequence cuts a region's bounds into lineWidth-wide columns walked in
 * alternating direction, slices each column into square cells and merges vertically close cell
 * intersections into segments. The scan-time and spline-run methods sum segment heights from that
 * sequence, and GetDistanceByLines splits a polyline into steep segments, costed by repeated
 * passes, and shallow runs, widened into a curve band and scanned.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Talvovik.Common.Geometry
{
    public static class SplineSegmentation
    {
        /// <summary>
        /// Calculate the step-scan order for lines intersecting the polygon
        /// </summary>
        public static void CalculateLineScanSequence(Region polygon, float lineWidth, List<List<RectangleF>> list, List<RectangleF> gridList, float minDistanceFactor)
        {
            // Region.GetBounds needs a Graphics; this one, from a null window handle, serves only
            // that and is disposed at the end.
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                RectangleF bounds = polygon.GetBounds(g);
                //for each line resolution * cols
                float lines = bounds.Width / lineWidth;
                // Rounding up covers a partial last strip: width 10 with lineWidth 3 gives 4
                // columns, the last reaching past the bounds and clipped by the intersection.
                lines = (float)Math.Ceiling(lines);
                for (int l = 0; l < lines; l++)
                {
                    List<RectangleF> intersectList = new List<RectangleF>();
                    RectangleF vLine = new RectangleF(bounds.Left + l * lineWidth, bounds.Top, lineWidth, bounds.Height);
                    // Each column intersects its own clone, so the caller's region stays
                    // unchanged.
                    using (Region matched = polygon.Clone())
                    {
                        matched.Intersect(vLine);
                        float gridsInLine = (float)Math.Ceiling(bounds.Height / lineWidth);
                        RectangleF last = new RectangleF();
                        for (int i = 0; i < gridsInLine; i++)
                        {
                            RectangleF cell;
                            // Even columns walk cells top to bottom and odd columns bottom to top,
                            // so the segments of each column are listed in back-and-forth travel
                            // order.
                            if (l % 2 == 0)
                                cell = new RectangleF(bounds.Left + l * lineWidth, bounds.Top + i * lineWidth, lineWidth, lineWidth);
                            else
                                cell = new RectangleF(bounds.Left + l * lineWidth, bounds.Bottom - (i + 1) * lineWidth, lineWidth, lineWidth);
                            if (gridList != null)
                                gridList.Add(cell);
                            using (Region cellPart = matched.Clone())
                            {
                                cellPart.Intersect(cell);
                                // Bounds of the shape inside this cell; an empty rectangle means
                                // the shape misses the cell.
                                RectangleF updateRegion = cellPart.GetBounds(g);
                                RectangleF addRegion = new RectangleF();
                                // An open segment and a new non-empty part merge when their
                                // nearest top or bottom edges are closer than lineWidth /
                                // minDistanceFactor, otherwise the old one is closed; a lone new
                                // part opens a segment; an empty cell closes an open one. Example:
                                // lineWidth 1, factor 2, an open segment at 0–1 and a part at
                                // 1.2–2 are 0.2 apart, under 0.5, so they merge into 0–2.
                                if ((last.IsEmpty == false) & (updateRegion.IsEmpty == false))
                                {
                                    if (GetMinDistance(last, updateRegion) < lineWidth / minDistanceFactor)
                                        last = RectangleF.Union(last, updateRegion);
                                    else
                                    {
                                        addRegion = last;
                                        last = updateRegion;
                                    }
                                }
                                else if (updateRegion.IsEmpty == false)
                                    last = updateRegion;
                                else if (last.IsEmpty == false)
                                {
                                    addRegion = last;
                                    last = new RectangleF();
                                }
                                if (addRegion.IsEmpty == false)
                                    addIntersect(intersectList, addRegion);
                            }
                        }
                        // Closes the segment still open at the column's end.
                        if (last.IsEmpty == false)
                            addIntersect(intersectList, last);
                    }
                    // A list is added for every column, empty when the shape misses it, so list
                    // indexes match column indexes.
                    list.Add(intersectList);
                }
            }
        }

        /// <summary>
        /// Estimate scan time for a region
        /// </summary>
        /// <param name="region">The region</param>
        /// <param name="lineWidth">Spot diameter</param>
        /// <param name="yVelocity">The motor velocity at the motor y axis</param>
        public static float CalculateScanTime(Region region, float lineWidth, float yVelocity, float minDistanceFactor)
        {
            List<List<RectangleF>> list = new List<List<RectangleF>>();
            CalculateLineScanSequence(region, lineWidth, list, null, minDistanceFactor);
            return CalculateScanTime(list, yVelocity);
        }

        public static float CalculateScanTime(List<List<RectangleF>> list, float yVelocity)
        {
            float distance = 0;
            foreach (List<RectangleF> l in list)
            {
                foreach (RectangleF r in l)
                    distance += r.Height;
            }
            // The summed heights are the Y travel; a yVelocity of 0 gives infinity, or NaN with no
            // segments, by float division.
            return distance / yVelocity;
        }

        private static float GetMinDistance(RectangleF r1, RectangleF r2)
        {
            // Only vertical edges are compared: the smallest of the four gaps between one
            // rectangle's top or bottom and the other's; X plays no part.
            float[] array = new float[] { r2.Top, r2.Bottom };
            return Math.Min(GetMinDistance(r1.Top, array), GetMinDistance(r1.Bottom, array));
        }

        private static float GetMinDistance(float point, float[] points)
        {
            float min = float.PositiveInfinity;
            for (int i = 0; i < points.Length; i++)
                min = Math.Min(min, Math.Abs(point - points[i]));
            return min;
        }

        private static float GetMinDistance(params float[] values)
        {
            float min = float.PositiveInfinity;
            // Sorts the array in place, so a caller's array is reordered; fewer than two values
            // return positive infinity.
            Array.Sort(values);
            for (int i = 1; i < values.Length; i++)
                min = Math.Min(min, Math.Abs(values[i] - values[i - 1]));
            return min;
        }

        private static void addIntersect(List<RectangleF> list, RectangleF rect)
        {
            list.Add(rect);
        }

        public static float GetDistanceByLines(PointF[] points, float lineWidth, float splineWidth, float minDistanceFactor)
        {
            float distance = 0;
            bool useSpline = false;
            List<PointF> linePoints = new List<PointF>();
            for (int i = 1; i < points.Length; i++)
            {
                var p2 = points[i];
                var p1 = points[i - 1];
                float dX = p2.X - p1.X;
                float dY = p2.Y - p1.Y;
                float deltaXSqr = dX * dX;
                float deltaYSqr = dY * dY;
                //calculate the rad
                double grad = Math.Abs(dY / dX);
                // A collected shallow run is costed when a steep segment follows it, or at the end.
                if (grad > 1 & useSpline)
                {
                    // A shallow run is costed only when a steep segment ends it, before the steep
                    // segment is added.
                    distance += GetSplineRunDistance(linePoints, lineWidth, splineWidth, minDistanceFactor);
                    linePoints.Clear();
                }
                if (grad > 1)
                {
                    //it's a shift
                    double teta = Math.Atan(grad);
                    // cos(pi/2 - teta) equals sin(teta), the line width measured across the
                    // segment; a vertical segment with lineWidth 1 and splineWidth 3 needs 3
                    // passes, each its full length.
                    double shiftLineWidth = lineWidth * Math.Cos((Math.PI / 2d) - teta);
                    float shifts = (float)Math.Ceiling(splineWidth / shiftLineWidth);
                    distance += (float)(shifts * Math.Sqrt(Math.Abs(deltaXSqr) + Math.Abs(deltaYSqr)));
                    useSpline = false;
                }
                else
                {
                    // p1 is skipped when already in the run, so joined shallow segments don't
                    // repeat their shared point; a run always holds at least two points for
                    // AddCurve.
                    if (linePoints.Contains(p1) == false)
                        linePoints.Add(p1);
                    linePoints.Add(p2);
                    useSpline = true;
                }
            }
            if (useSpline)
                distance += GetSplineRunDistance(linePoints, lineWidth, splineWidth, minDistanceFactor);
            return distance;
        }

        /// <summary>
        /// The column-scan length of a run of shallow segments widened into a band.
        /// </summary>
        private static float GetSplineRunDistance(List<PointF> linePoints, float lineWidth, float splineWidth, float minDistanceFactor)
        {
            float distance = 0;
            // AddCurve fits a cardinal spline through the run, and Widen turns it into the outline
            // of a band splineWidth wide.
            GraphicsPath splinePath = new GraphicsPath();
            splinePath.AddCurve(linePoints.ToArray());
            splinePath.Widen(new Pen(Color.Black, splineWidth));
            List<List<RectangleF>> sequence = new List<List<RectangleF>>();
            using (Region r = new Region())
            {
                // A new Region is infinite, so it is emptied first; otherwise the union would stay
                // infinite.
                r.MakeEmpty();
                r.Union(splinePath);
                CalculateLineScanSequence(r, lineWidth, sequence, null, minDistanceFactor);
            }
            //for each grid count intersects
            foreach (List<RectangleF> line in sequence)
            {
                // The total equals CalculateScanTime's sum before dividing by velocity.
                foreach (RectangleF r in line)
                {
                    distance += r.Height;
                }
            }
            return distance;
        }
    }
}
