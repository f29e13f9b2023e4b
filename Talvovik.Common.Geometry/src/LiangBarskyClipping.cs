using System;
using System.Collections.Generic;
using System.Drawing;

namespace Talvovik.Common.Geometry
{
    public struct SegmentEquation
    {
        public readonly PointF P;
        public readonly PointF Q;
        public readonly float DX;
        public readonly float DY;

        public SegmentEquation(PointF p, PointF q)
        {
            P = p;
            Q = q;
            DX = Q.X - P.X;
            DY = Q.Y - P.Y;
        }

        public float GetX(float t)
        {
            return P.X + DX * t;
        }

        public float GetY(float t)
        {
            return P.Y + DY * t;
        }

        public PointF GetPoint(float t)
        {
            return new PointF(GetX(t), GetY(t));
        }
    }

    /// <summary>
    /// An implementation of the Cyrus-Beck clipping algorithm, using parametric format
    /// for the segment:
    /// D = p + (q - p)t
    /// </summary>
    public static class LiangBarskyClipping
    {
        /// <summary>
        /// Returns one point on segment pq that lies inside the rectangle, nudged by epsilon along
        /// the segment, or no intersection when the segment misses it.
        /// </summary>
        public static IntersectionResult Clip(PointF p, PointF q, RectangleF range, float epsilon)
        {
            IntersectionResult intersection = new IntersectionResult(false, Point3D.Empty);
            float tLowerBound = 0.0f;
            float tUpperBound = 1.0f;

            SegmentEquation equation = new SegmentEquation(p, q);

            KeyValuePair<float, float>[] pqPairs = new KeyValuePair<float, float>[4];
                
            //calculated p and q values
            pqPairs[0] = new KeyValuePair<float, float>(-equation.DX, p.X - Math.Min(range.Left, range.Right));
            pqPairs[1] = new KeyValuePair<float, float>(equation.DX, Math.Max(range.Left, range.Right) - p.X);
            pqPairs[2] = new KeyValuePair<float, float>(-equation.DY, p.Y - Math.Min(range.Top, range.Bottom));
            pqPairs[3] = new KeyValuePair<float, float>(equation.DY, Math.Max(range.Top, range.Bottom) - p.Y);

            for (int i = 0; i < 4; i++)
            {
                float px = pqPairs[i].Key;
                float qx = pqPairs[i].Value;
                // A zero direction component gives an infinite or NaN ratio here; the else branch
                // then handles that edge separately.
                float rx = qx / px;

                if (px < 0)
                {
                    if (rx > tUpperBound)
                    {
                        // Forcing the bounds to cross makes the final check fail, marking a miss
                        // without leaving the loop.
                        tUpperBound = float.MinValue; //set oppesite bounds to detect no intersection case
                    }
                    else if (rx > tLowerBound)
                    {
                        tLowerBound = rx;
                    }
                }
                else if (px > 0)
                {
                    if (rx < tLowerBound)
                    {
                        tLowerBound = float.MaxValue; //set oppesite bounds to detect no intersection case
                    }
                    else if (rx < tUpperBound)
                    {
                        tUpperBound = rx;
                    }
                }
                else
                {
                    // A segment parallel to an edge and fully outside it can never enter the
                    // rectangle.
                    if (qx < 0)
                    {
                        tUpperBound = float.MinValue; //break loop and mark min bound out of range
                        break;
                    }
                }
            }

            if (tLowerBound <= tUpperBound)
            {
                float segmentSize = (float)GeometryUtils.DistanceBetweenTwoPoints(p, q);
                // Converts epsilon from a distance into a fraction of the segment. Example:
                // epsilon 0.5 on a segment of length 10 gives 0.05. A zero-length segment is its
                // one point, whatever the fraction.
                if (segmentSize > 0)
                    epsilon /= segmentSize;
                // Add epsilon to lower bound if it was moved, otherwise subtract it from upper bound
                float tIntersection = (tLowerBound != 0.0f) ? tLowerBound + epsilon : tUpperBound - epsilon;
                intersection = new IntersectionResult(true, new Point3D(equation.GetX(tIntersection), equation.GetY(tIntersection), 0));
            }

            return intersection;
        }
    }

}
