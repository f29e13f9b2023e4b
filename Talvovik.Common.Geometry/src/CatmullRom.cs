using System;

namespace Talvovik.Common.Geometry
{
    /// <summary>
    /// Uniform Catmull-Rom spline over 3D control points; parameter runs 0..ControlPoints.Length -
    /// 1.
    /// </summary>
    public class CatmullRom
    {
        public Point3D[] ControlPoints { get; private set; }


        public CatmullRom(Point3D[] controlPoints)
        {
            // Stored by reference, so later changes to the caller's array move the curve.
            this.ControlPoints = controlPoints; 
        }

        public double GetClosestTime(Point3D p)
        {
            double minSquareDist = double.MaxValue;
            int currIdx = -1;
            for (int i = 0; i < ControlPoints.Length; i++)
            {
                var distanceSq = GeometryUtils.SquareDistanceBetweenTwoPoints(ControlPoints[i], p);
                if (distanceSq < minSquareDist)
                {
                    currIdx = i;
                    minSquareDist = distanceSq;
                }
            }

            double minT = 0; //Holds t for minDist;

            const double step = 0.01f;
            // Identical first and last points mean a closed curve, where the nearest point may lie
            // at either end.
            if (GeometryUtils.SquareDistanceBetweenTwoPoints(ControlPoints[0], ControlPoints[ControlPoints.Length - 1]) < double.Epsilon) //The spline is closed.
            {
                if ((currIdx == 0 || currIdx == ControlPoints.Length - 1)) //And the closest index is either 0 or the last point, test also the complementary point to this (and only for first and last points). Like we're test for both ends of the line simultenously.
                {
                    // Scans the first and the last segment together in 0.01 steps.
                    for (double i = 0, j = ControlPoints.Length - 2; i < 1 && j < ControlPoints.Length-1; i += step, j += step)
                    {
                        var point1 = GetPoint(i);
                        var compDist1 = GeometryUtils.SquareDistanceBetweenTwoPoints(p, point1);

                        if (compDist1 < minSquareDist)
                        {
                            minT = i;
                            minSquareDist = compDist1;
                        }

                        var point2 = GetPoint(j);
                        var compDist2 = GeometryUtils.SquareDistanceBetweenTwoPoints(p, point2);

                        if (compDist2 < minSquareDist)
                        {
                            minT = j;
                            minSquareDist = compDist2;
                        }
                    }

                    return minT;
                }
            }

            // Only the segments adjacent to the nearest control point are scanned, at a 0.01 step.
            var startIdx = Math.Max(0, currIdx - 1);
            var endIdx = Math.Min(ControlPoints.Length - 1, currIdx + 1);
            minSquareDist = double.MaxValue;

            //Go through the parameter between (currIdx-1) and (currIdx+1), going through the whole spline is too slow.
            for (double parameter = startIdx; parameter < endIdx; parameter += step)
            {
                var point = GetPoint(parameter);
                var distSq = GeometryUtils.SquareDistanceBetweenTwoPoints(p, point);
                if (distSq < minSquareDist)
                {
                    minT = parameter;
                    minSquareDist = distSq;
                }
            }

            return minT;
        }

        /// <summary>
        /// Gets the point on the curve by the parameter t, t in [0, ControlPoints.Length - 1]. p for t=0 is ControlPoints[0], for the last t it is ControlPoints[count - 1].
        /// </summary>
        public Point3D GetPoint(double t)
        {
            //So we won't get index out of range.
            if (t <= 0)
            {
                return ControlPoints[0];
            }
            if (t >= ControlPoints.Length - 1)
                return ControlPoints[ControlPoints.Length - 1];

            int currIndex = (int)t;
            double innerT = t - currIndex;

            Point3D[] switchedPoints = new Point3D[4];
            for (int i = 0; i < 4; i++)
            {
                // Neighbours past either end are clamped to the end point, duplicating it.
                int correctIdx = currIndex - 1 + i;
                if (correctIdx < 0)
                {
                    correctIdx = 0;
                }
                else if (correctIdx >= ControlPoints.Length)
                {
                    correctIdx = ControlPoints.Length - 1;
                }
                switchedPoints[i] = ControlPoints[correctIdx];
            }

            return 0.5 * ((2 * switchedPoints[1]) +
                          (innerT * (-1 * switchedPoints[0] + switchedPoints[2] +
                                      innerT * (2 * switchedPoints[0] - 5 * switchedPoints[1] + 4 * switchedPoints[2] - switchedPoints[3] +
                                                innerT * (-1 * switchedPoints[0] + 3 * switchedPoints[1] - 3 * switchedPoints[2] + switchedPoints[3]))
                                     )
                          )
                         );
        }

        public int MaxParam
        {
            get { return ControlPoints.Length - 1; }
        }
    }
}
