/*
 * Fits a chain of cubic segments through the control points and answers geometric queries on the
 * resulting curve, using a global parameter u in which segment k covers u from k to k+1. The
 * constructor builds one polynomial per segment, derives the first and second derivative
 * polynomials from it, and caches a path sampled every 0.1 in u. UpdatePinPoint must be used to
 * move points so that these three arrays and the cached path stay in step with m_points.
 * Length-based queries add up per-segment arc lengths from PolynomialXY, and inverse queries walk
 * or bisect in u over those lengths.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Talvovik.Common.Geometry
{
    public class CardinalSpline
    {
        /// <summary>
        /// Sample spacing in u for the cached path; GetClosestTime maps path sample i back to u as
        /// i times this value.
        /// </summary>
        private static float INTERNAL_PATH_STEP = 0.1f;
        private static float[] MATRIX_T = { 2, -2, 1, 1, -3, 3, -2, -1, 0, 0, 1, 0, 1, 0, 0, 0 };
        private static float[] MATRIX_0 = { 1, -2, 1, -3, 4, -1, 2, 0, 0 };
        private static float[] MATRIX_NM1 = { 1, -2, 1, -1, 0, 1, 0, 2, 0 };
        private static float[] MATRIX_G = { -1, 3, -3, 1, 2, -5, 4, -1, -1, 0, 1, 0, 0, 2, 0, 0 };
        private PointF[] m_points;
        private PolynomialXY[] m_interpolants;
        private PolynomialXY[] m_derivative;
        private PolynomialXY[] m_secondDerivative;
        /// <summary>
        /// Cached samples of the whole curve, rebuilt after every UpdatePinPoint and used as the
        /// coarse search grid in GetClosestTime.
        /// </summary>
        private List<PointF> m_path;

        /// <summary>
        /// Number of segments, one less than the point count, so valid u runs from 0 to this value.
        /// </summary>
        public int MaxParameter
        {
            get
            {
                return m_interpolants.Length;
            }
        }

        // Useful references:
        // http://help.adobe.com/en_US/AfterEffects/8.0/help.html?content=WS8E07FF70-EB40-4148-82F8-871D65C70019.html
        public CardinalSpline(PointF[] points)
        {
            // PointF is a struct, so the clone holds copies and later writes to the caller's array
            // do not reach the spline.
            m_points = (PointF[])points.Clone();
            
            // Two points give a single straight segment; CalcInterpolant needs a third point for
            // its end tangents, so it is bypassed here.
            if (m_points.Length == 2)
            {
                m_interpolants = new PolynomialXY[] { CalcLinearInterpolant(m_points[0], m_points[1]) };
            }
            else
            {
                CalcInterpolants();
            }

            // The derivative arrays are sized from m_interpolants, so they can only be allocated
            // once the segments exist.
            m_derivative = new PolynomialXY[m_interpolants.Length];
            m_secondDerivative = new PolynomialXY[m_interpolants.Length];
            CalcDervatives();
            m_path = new List<PointF>(GetPath(INTERNAL_PATH_STEP));
        }

        /// <summary>
        /// Returns the internal array, not a copy; writing into it changes m_points without
        /// rebuilding segments, derivatives or the cached path.
        /// </summary>
        public PointF[] GetPoints()
        {
            return m_points;
        }

        private void CalcDervatives()
        {
            for (int i = 0; i < m_interpolants.Length; i++)
            {
                CalcDerivatesPerInterpolant(i);
            }
        }

        /// <summary>
        /// Both derivative caches for segment i come from its interpolant, so this must run after
        /// the interpolant itself is rebuilt.
        /// </summary>
        private void CalcDerivatesPerInterpolant(int i)
        {
            m_derivative[i] = m_interpolants[i].GetDerivative();
            m_secondDerivative[i] = m_derivative[i].GetDerivative();
        }

        public void UpdatePinPoint(int idx, PointF point)
        {
            m_points[idx] = point; 

            // In the two-point case the segment is rebuilt as a line, as in the constructor.
            if (m_interpolants.Length == 1)
            {
                m_interpolants[0] = CalcLinearInterpolant(m_points[0], m_points[1]);
                CalcDerivatesPerInterpolant(0);
            }
            else
            {
                List<int> affectedIndices = new List<int>();

                // Moving point idx affects segments idx-2..idx+1; here segments start-1 to start+2
                // are rebuilt, e.g. idx 3 rebuilds 1, 2, 3 and 4.
                int start = Math.Max(idx - 1, 0); //We're using effectively 2 control points per interpolant, meaning that as soon as we move an extra control point, we effectively move 2 different interpolants.
                affectedIndices.Add(start);
                if (start > 0) affectedIndices.Add(start - 1);
                if (start < m_interpolants.Length - 1) affectedIndices.Add(start + 1);
                if (start < m_interpolants.Length - 2) affectedIndices.Add(start + 2);
                // Each listed segment reads only m_points, so the rebuild order does not matter.
                foreach (var i in affectedIndices)
                {
                    CalcInterpolant(i);
                    CalcDerivatesPerInterpolant(i);
                }
            }

            // The cached path is rebuilt in full even when only a few segments changed.
            m_path.Clear();
            m_path.AddRange(GetPath(INTERNAL_PATH_STEP));
        }

        /// <summary>
        /// x is a struct copy, so subtracting into it leaves the caller's point unchanged.
        /// </summary>
        public static float DistanceSq(PointF x, PointF y)
        {
            x.X -= y.X;
            x.Y -= y.Y;

            return x.X * x.X + x.Y * x.Y;
        }



        /// <summary>
        /// The single segment is built from the difference of the two points and the first point.
        /// </summary>
        private PolynomialXY CalcLinearInterpolant(PointF point1, PointF point2)
        {
            return new PolynomialXY(new PointF[] { new PointF(point2.X - point1.X, point2.Y - point1.Y), point1 });
        }

        /// <summary>
        /// Each sample picks its segment through GetIndex, so u outside 0..MaxParameter is
        /// evaluated on the first or last segment; end is included only when the accumulated u
        /// lands on or below it.
        /// </summary>
        public IEnumerable<PointF> GetPath(float start, float end, float step)
        {
            for (; start <= end; start += step)
            {
                int idx = GetIndex(start);
                float t = start - idx;
                PointF p = m_interpolants[idx].GetPoint(t);
                yield return p;
            }
        }

        /// <summary>
        /// Offsets the curve point along the unit normal, so normalFactor is a distance in the same
        /// units as the points.
        /// </summary>
        private PointF GetContourPoint(float u, float normalFactor)
        {
            int idx = GetIndex(u);
            float t = u - idx;
            PointF p = m_interpolants[idx].GetPoint(t);
            PointF normal = GetNormalVector(idx, t);
            p.X += normalFactor * normal.X;
            p.Y += normalFactor * normal.Y;

            return p;
        }

        /// <summary>
        /// Returns the two points at distance width on either side of the curve at u, the positive
        /// side first.
        /// </summary>
        public PointF[] GetExtremities(float u, float width)
        {
            return new PointF[] { GetContourPoint(u, width), GetContourPoint(u, -width) };
        }

        /// <summary>
        /// Yields a closed outline: forward along the +width side with the last step clamped to
        /// end, then back along the -width side. Example with start 0, end 0.25, step 0.1: +width
        /// at 0, 0.1, 0.2, 0.25, then -width at 0.15, 0.05, 0.
        /// </summary>
        public IEnumerable<PointF> GetContour(float start, float end, float step, float width)
        {
            for (float i = start; i < end; i = Math.Min(i + step, end))
            {
                yield return GetContourPoint(i, width);
            }

            yield return GetContourPoint(end, width);
            // The reverse walk begins one step before end, because end was already emitted on the
            // +width side.
            for (float i = Math.Max(end - step, start); i > start; i = Math.Max(i - step, start))
            {
                yield return GetContourPoint(i, -width);
            }
            yield return GetContourPoint(start, -width);

            yield break;
        }

        /// <summary>
        /// Walks u from 0 in fixed steps and advances the segment only when u passes its upper
        /// bound, so u exactly equal to k+1 is still evaluated at t = 1 on segment k.
        /// </summary>
        public IEnumerable<PointF> GetPath(float step)
        {
            float u = 0;
            int currInterpolant = 0;
            float lastInterpolantU = m_interpolants.Length;
            while (u < lastInterpolantU)
            {
                // Only one segment is advanced per sample, which keeps the segment in step with u
                // as long as step is at most 1.
                if (u > currInterpolant + 1)
                    currInterpolant++;

                float t = u - currInterpolant; //local u b/w 0 and 1
                PointF p = m_interpolants[currInterpolant].GetPoint(t);
                u += step;

                yield return p;
            }
            // Adds the exact end of the curve when the stepping did not land on it.
            if (Math.Abs(u - lastInterpolantU) > float.Epsilon) //Last extreme of the path. Once we reach it, stop.
            {
                yield return m_interpolants[currInterpolant].GetPoint(lastInterpolantU - currInterpolant);
            }

        }


        private PolynomialXY[] GetPolynomial(params int[] idx)
        {
            PolynomialXY[] coef = new PolynomialXY[idx.Length];
            for (int i = 0; i < idx.Length; i++)
            {
                coef[i] = m_interpolants[idx[i]];
            }
            return coef;
        }

        /// <summary>
        /// Yields points spaced roughly stepLength apart in arc length. It advances t by 0.01, adds
        /// the arc gained on the current segment to c, and when c passes stepLength it bisects
        /// inside the last 0.01 step for the emitted point, then restarts the count from there.
        /// </summary>
        public IEnumerable<PointF> GetPathLengthBased(float startTime, float endTime, float stepLength)
        {
            float t = startTime;
            const float timeStep = 0.01f;
            float c = 0;
            startTime = Math.Max(0, startTime);
            endTime = Math.Min(endTime, m_interpolants.Length); //Limit the u range only to the possible interpolants (0..m_interpolants.Length)
            int idx1 = GetIndex(startTime);
            float lastLength = m_interpolants[idx1].GetArcLength(0, startTime - idx1, 100); //Calculate the total length of the last interpolant (which contains the start time) up to the start time. We assume start time is less than 1 because GetIndex() gives us the containing interpolant.
            yield return CalcPoint(startTime); //Return our initial point, startTime
            // Math.Max keeps the loop going while idx1 has not reached endTime after a segment
            // change.
            while (Math.Max(t, idx1) < endTime)
            {
                int idx2 = idx1;
                t += timeStep;
                PolynomialXY p1 = m_interpolants[idx1];
                float t1 = t - idx1;
                // Crossing the end of a segment clamps the local parameter to 1, moves to the next
                // segment and puts t on its start.
                if (t1 > 1)
                {
                    t1 = 1;
                    idx1++;
                    t = idx1;
                }
                float a1 = p1.GetArcLength(0, t1, 100); //Total arc length from the beginning of the interpolant up to u. 
                float d = a1 - lastLength; //Real arc length up until now.
                c += d;
                if (c > stepLength)
                {
                    // Searches only the last 0.01 step of the current segment for the parameter at
                    // which the length beyond the step start equals the overshoot c - stepLength.
                    float timeAfterC = FindLengthParam(c - stepLength, Math.Max(0, t1 - timeStep), t1, p1, 0.01f);

                    if (Math.Abs(idx2 + timeAfterC - endTime) < timeStep) //We're close enough to the end, don't bother doing anything else.
                    {
                        break;
                    }

                    yield return p1.GetPoint(timeAfterC);

                    // idx2 keeps the segment the point was found on, so the walk resumes there
                    // even if idx1 had already moved on.
                    t = idx2 + timeAfterC; //This is so as to account for the case where the interpolant is changed - t needs to reflect that.
                    idx1 = idx2; // and so does the interpolant the walk goes on in
                    c = 0;
                }
                // On a new segment arc lengths are measured from its start again, so the reference
                // resets to 0; otherwise a1 becomes the baseline for the next step's gain.
                lastLength = t == idx1 ? 0 : a1;
            }
            // The end point is always emitted, after the near-end break above or when the loop
            // runs out.
            yield return CalcPoint(endTime);

        }



        public IEnumerable<PointF> GetPathLengthBased(float stepLength)
        {
            return GetPathLengthBased(0, m_interpolants.Length, stepLength);
        }

        /// <summary>
        /// Finds the current position at which the evaluator has length at least from start towards end from the start.
        /// </summary>
        /// <returns>The parameter at which the length is reached.</returns>
        private float FindLengthParam(float length, float start, float end, PolynomialXY polynomialXY, float tol)
        {
            float len = float.MaxValue;
            // Lengths are measured from start, so the bracket [start, end] is searched for the
            // point whose arc from start equals length.
            float startLen = polynomialXY.GetArcLength(0, start, 100);
            float b = start;
            float e = end;
            int maxIter = 100;
            float avg = (b + e) / 2;
            // Plain bisection: the bracket end moves down when the length is exceeded and the
            // start moves up otherwise, for at most 100 rounds; the last midpoint is returned even
            // if tol was not met.
            while (len > tol && maxIter-- > 0)
            {
                avg = (b + e) / 2;
                float currLen = polynomialXY.GetArcLength(0, avg, 100) - startLen;
                if (currLen - length > 0)
                {
                    e = avg;
                }
                else
                {
                    b = avg;
                }
                len = Math.Abs(currLen - length);
            }
            return avg;
        }

        /// <summary>
        /// Builds segment i from its neighbouring points. Interior segments combine p[i-1]..p[i+2]
        /// with MATRIX_G scaled by 0.5, while the first and last segments lack a neighbour on one
        /// side and use MATRIX_T with two points and two tangents instead. At least three points
        /// are required.
        /// </summary>
        private void CalcInterpolant(int i)
        {
            if (i == 0) //Interpolant 0 differs
            {
                // The first segment's tangents are half of p1 - p0 at the start and half of p2 -
                // p0 at the end.
                PointF T0 = new PointF(0.5f * (m_points[1].X - m_points[0].X), 0.5f * (m_points[1].Y - m_points[0].Y));
                PointF T1 = new PointF(0.5f * (m_points[2].X - m_points[0].X), 0.5f * (m_points[2].Y - m_points[0].Y));
                m_interpolants[0] = new PolynomialXY(new PointF[] {MultiplyRow(0, 1, MATRIX_T, new PointF[] { m_points[0], m_points[1], T0, T1 }),
                                                               MultiplyRow(1, 1, MATRIX_T, new PointF[] { m_points[0], m_points[1], T0, T1 }),
                                                               MultiplyRow(2, 1, MATRIX_T, new PointF[] { m_points[0], m_points[1], T0, T1 }),
                                                               MultiplyRow(3, 1, MATRIX_T, new PointF[] { m_points[0], m_points[1], T0, T1 }) });
            }
            else if (i == m_interpolants.Length - 1) //And interpolant n-1 differs as well
            {
                // The last segment's tangents are half of p[n-1] - p[n-3] at its start and half of
                // p[n-1] - p[n-2] at its end.
                PointF T0 = new PointF(0.5f * (m_points[m_points.Length - 1].X - m_points[m_points.Length - 3].X), 0.5f * (m_points[m_points.Length - 1].Y - m_points[m_points.Length - 3].Y));
                PointF T1 = new PointF(0.5f * (m_points[m_points.Length - 1].X - m_points[m_points.Length - 2].X), 0.5f * (m_points[m_points.Length - 1].Y - m_points[m_points.Length - 2].Y));
                m_interpolants[m_interpolants.Length - 1] = new PolynomialXY(new PointF[] {MultiplyRow(0, 1, MATRIX_T, new PointF[] { m_points[m_points.Length - 2], m_points[m_points.Length - 1], T0, T1 }),
                                                               MultiplyRow(1, 1, MATRIX_T, new PointF[] { m_points[m_points.Length - 2], m_points[m_points.Length - 1], T0, T1 }),
                                                               MultiplyRow(2, 1, MATRIX_T, new PointF[] { m_points[m_points.Length - 2], m_points[m_points.Length - 1], T0, T1 }),
                                                               MultiplyRow(3, 1, MATRIX_T, new PointF[] { m_points[m_points.Length - 2], m_points[m_points.Length - 1], T0, T1 }) });
            }
            else
            {
                // The four points around segment i, so segment i runs from p1 to p2 here.
                PointF p0 = m_points[i - 1];
                PointF p1 = m_points[i];
                PointF p2 = m_points[i + 1];
                PointF p3 = m_points[i + 2];
                m_interpolants[i] = new PolynomialXY(new PointF[] { MultiplyRow(0, 0.5f, MATRIX_G, new PointF[] { p0, p1, p2, p3 }),
                                                               MultiplyRow(1, 0.5f, MATRIX_G, new PointF[] { p0, p1, p2, p3 }),
                                                               MultiplyRow(2, 0.5f, MATRIX_G, new PointF[] { p0, p1, p2, p3 }),
                                                               MultiplyRow(3, 0.5f, MATRIX_G, new PointF[] { p0, p1, p2, p3 }) });
            }
        }

        private void CalcInterpolants()
        {
            m_interpolants = new PolynomialXY[m_points.Length - 1];
            for (int i = 0; i < m_points.Length - 1; i++)
            {
                CalcInterpolant(i);
            }
        }

        /// <summary>
        /// Multiplies one row of a row-major matrix, with as many columns as points, by the points
        /// and the scalar. Example: rowIdx 2 with four points reads matrix entries 8 to 11.
        /// </summary>
        private static PointF MultiplyRow(int rowIdx, float scalar, float[] matrix, params PointF[] points)
        {
            float x = 0, y = 0;

            int startIdx = rowIdx * points.Length;
            for (int i = 0; i < points.Length; i++)
            {
                float scale = scalar * matrix[startIdx + i];
                x += scale * points[i].X;
                y += scale * points[i].Y;
            }

            return new PointF(x, y);
        }

        /// <summary>
        /// Adds arc lengths over the covered segments. Example: 0.5 to 2.25 takes segment 0 from
        /// 0.5 to 1, segment 2 from 0 to 0.25 and all of segment 1.
        /// </summary>
        public float CalcLength(float uStart, float uEnd, int pointsNum)
        {
            float length = 0;

            int idxStart = GetIndex(uStart);
            int idxEnd = GetIndex(uEnd);

            // Both ends in one segment need a single partial length; this also covers uEnd equal
            // to MaxParameter, which GetIndex maps to the last segment at local 1.
            if (idxStart == idxEnd)
                length = m_interpolants[idxStart].GetArcLength(uStart - idxStart, uEnd - idxEnd, pointsNum);
            else
            {
                length = m_interpolants[idxStart].GetArcLength(uStart - idxStart, 1, pointsNum);
                length += m_interpolants[idxEnd].GetArcLength(0, uEnd - idxEnd, pointsNum);

                for (int i = idxStart + 1; i < idxEnd; i++)
                {
                    length += m_interpolants[i].GetArcLength(0, 1, pointsNum);
                }
            }

            return length;
        }
        /// <summary>
        /// Widens a window symmetric about uCenter by 0.01 on each side until its arc length
        /// reaches mm or either side leaves 0..MaxParameter, and returns the full width 2t.
        /// Example: if ±0.3 first spans mm, it returns 0.6.
        /// </summary>
        public float LengthMmToTime(float mm, float uCenter)
        {
            // A two-point spline with both points at the origin has no length, so no window is
            // searched.
            if (m_points.Length == 2 && m_points[0].IsEmpty && m_points[1].IsEmpty)
            {
                return 0;
            }
            const float timeStep = 0.01f;
            float len = 0;
            float t = 0;
            // m_points.Length - 1 equals MaxParameter, the upper bound of u.
            while (uCenter + t <= m_points.Length - 1 && len < mm && uCenter - t >= 0)
            {
                t += timeStep;
                len = CalcLength(uCenter - t, uCenter + t, 500);
                if (len >= 2 * mm)
                    break;
            }

            return t * 2;
        }
        /// <summary>
        /// Returns the u reached from uStart, not the width of the step; a negative uStart skips
        /// the loop and comes back unchanged.
        /// </summary>
        public float ConvertLengthMmToTime(float mm, float uStart)
        {
            if (m_points.Length == 2 && m_points[0].IsEmpty && m_points[1].IsEmpty)
            {
                return 0;
            }
            const float timeStep = 0.01f;
            float len = 0;
            float t = uStart;
            // t walks from uStart until the arc from uStart reaches mm; the loop stops at the end of
            // the spline, returning MaxParameter there.
            while (t <= m_points.Length - 1 && len < mm && uStart >= 0)
            {
                t += timeStep;
                // Past the end, the length is measured up to the end instead of t, since GetIndex
                // would otherwise evaluate the last segment beyond local 1.
                if (t > m_points.Length - 1)
                {
                    len = CalcLength(uStart, m_points.Length - 1, 500);
                }
                else
                {
                    len = CalcLength(uStart, t, 500);
                }
                if (t + timeStep >= m_points.Length - 1)
                {
                    t = m_points.Length - 1;
                    break;
                }
            }

            return t;
        }
        /// <summary>
        /// Full curve length, each segment measured from local 0 to 1 with pointsNum samples.
        /// </summary>
        public float CalcLength(int pointsNum)
        {
            float length = 0;

            foreach (PolynomialXY p in m_interpolants)
            {
                length += p.GetArcLength(0, 1, pointsNum);
            }

            return length;
        }

        /// <summary>
        /// Finds the u whose curve point is nearest to point: first the nearest cached sample, then
        /// Newton steps on the dot product of (P(u) - point) and P'(u), which is zero at a closest
        /// point.
        /// </summary>
        public float GetClosestTime(PointF point)
        {
            // The cache is refilled here if it is empty, so the index-to-u mapping below can use
            // it.
            if (m_path.Count == 0)
            {
                m_path.AddRange(GetPath(INTERNAL_PATH_STEP));
            }

            int uIndex = 0;
            float minDistSq = float.MaxValue;
            for (int i = 0; i < m_path.Count; i++)
            {
                float distSq = DistanceSq(m_path[i], point);
                if (distSq < minDistSq)
                {
                    minDistSq = distSq;
                    uIndex = i;
                }
            }

            // Example: nearest sample 17 gives a starting u of 1.7.
            float u = uIndex * INTERNAL_PATH_STEP;
            float u2 = u;
            float maxDiff = float.MaxValue;
            int maxIter = 0;

            while (maxDiff > 0.0001f && maxIter++ < 20)
            {
                PointF p = CalcPoint(u2);
                PointF der = CalcDerivative(u2);
                PointF sder = CalcSecondDerivative(u2);

                PointF pMinP = new PointF(p.X - point.X, p.Y - point.Y);
                float numerator = pMinP.X * der.X + pMinP.Y * der.Y;
                // Derivative of the dot product with respect to u: |P'|² plus (P - point)·P''.
                float denominator = der.X * der.X + der.Y * der.Y + pMinP.X * sder.X + pMinP.Y * sder.Y;
                float uNext = u2 - numerator / denominator;
                // A step leaving 0..MaxParameter or drifting more than one segment from the coarse
                // guess discards Newton and keeps the sampled u.
                if (uNext < 0 || uNext > m_interpolants.Length || Math.Abs(uNext - u) > 1)
                {
                    u2 = u;
                    break;
                }

                maxDiff = Math.Abs(uNext - u2);
                u2 = uNext;
            }

            // Keeps the result inside the valid parameter range.
            u2 = Math.Min(Math.Max(0, u2), m_interpolants.Length);

            return u2;
        }

        /// <summary>
        /// Maps a global u to its segment, clamped to 0..MaxParameter-1. Example with three
        /// segments: u 3 gives segment 2 at local 1, and u -0.5 gives segment 0 at local -0.5.
        /// </summary>
        private int GetIndex(float u)
        {
            int idx = (int)Math.Floor(u);
            idx = Math.Min(Math.Max(0, idx), m_interpolants.Length - 1);

            return idx;
        }

        /// <param name="u">Time</param>
        public PointF CalcPoint(float u)
        {
            // The local parameter is u minus the segment index, so it lies in 0..1 only for u
            // inside the curve's range.
            int idx = GetIndex(u);
            return m_interpolants[idx].GetPoint(u - idx);
        }

        /// <summary>
        /// Since the local parameter is u minus a constant, the derivative in t is also the
        /// derivative in u.
        /// </summary>
        public PointF CalcDerivative(float u)
        {
            int idx = GetIndex(u);
            return m_derivative[idx].GetPoint(u - idx);

        }

        public PointF CalcSecondDerivative(float u)
        {
            int idx = GetIndex(u);
            return m_secondDerivative[idx].GetPoint(u - idx);
        }

        public PointF GetTangentVector(float u)
        {
            int idx = GetIndex(u);
            return GetTangentVector(idx, u - idx);
        }

        /// <summary>
        /// Scales the first derivative to unit length.
        /// </summary>
        private PointF GetTangentVector(int idx, float t)
        {
            PointF tangent = m_derivative[idx].GetPoint(t);
            float tanLen = (float)Math.Sqrt(tangent.X * tangent.X + tangent.Y * tangent.Y);

            tangent.X = tangent.X / tanLen;
            tangent.Y = tangent.Y / tanLen;

            return tangent;
        }

        /// <summary>
        /// The tangent turned a quarter turn; GetContourPoint offsets along it, so positive width
        /// lies on this side.
        /// </summary>
        private PointF GetNormalVector(int idx, float t)
        {
            PointF tangent = GetTangentVector(idx, t);

            return new PointF(tangent.Y, -tangent.X);
        }

        public PointF GetNormalVector(float u)
        {
            PointF tangent = GetTangentVector(u);

            return new PointF(tangent.Y, -tangent.X);
        }

        /// <summary>
        /// Bisects for the u at which the arc from start equals length, or, with lengthFromEnd,
        /// equals length measured back from end. It returns -1 when the span is shorter than length
        /// and stops within 0.01 length units.
        /// </summary>
        public float GetTimeByLength(float start, float end, float length, bool lengthFromEnd)
        {
            //Edge cases
            float a = start;
            float len;
            float b;
            float d;
            float totalLength = CalcLength(start, end, 50);
            if (totalLength < length)
            {
                return -1;
            }

            // Converts to a distance from start. Example: span 10 and length 3 from the end gives
            // 7 from start.
            if (lengthFromEnd)
            {
                length = totalLength - length;
            }

            // a keeps the original start, so every test length is measured from it while start and
            // end close in as the bracket.
            do
            {
                b = (start + end) * .5f;
                len = CalcLength(a, b, 50);

                d = length - len;
                if (d > 0)
                    start = b;
                else
                {
                    end = b;
                }

            } while (Math.Abs(d) > 0.01);

            return b;
        }

        /// <summary>
        /// Treats the control points, not the curve, as a closed polygon, wrapping the last point
        /// to the first.
        /// </summary>
        public bool IsClockwise()
        {
            double sum = 0;
            for (int i = 0; i < m_points.Length; i++)
            {
                var p1 = m_points[i];
                var p2 = m_points[(i + 1) % m_points.Length];

                // The sum of (x2 - x1)(y2 + y1) over the edges is twice the signed area with its
                // sign flipped, so a positive total means clockwise order with the y axis pointing
                // up and counter-clockwise on a y-down screen.
                sum += (p2.X - p1.X) * (p2.Y + p1.Y);
            }

            return sum > 0;
        }

    }
}
