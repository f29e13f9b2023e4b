/*
 * Tests angles in degrees against open intervals whose ends are excluded with a tolerance.
 * AngleRange holds one interval. AngleRangeComposite holds one interval, or two when the bounds
 * wrap past zero, and reports a match when any of its parts matches. Angles are compared as given
 * and are not brought into 0 to 360, so for the wrapped (350, 10) both 365 and -5 match.
 */
using System;
using System.Collections.Generic;

namespace Talvovik.Common.Geometry
{
    public class AngleRangeComposite
    {
        public List<AngleRange> AngleRangeList;

        //Create composite. May contain one or two ranges
        public AngleRangeComposite(double exclusiveLowerBound, double exclusiveUpperBound)
        {
            AngleRangeList = new List<AngleRange>();
            // A lower bound above the upper one means the range wraps, so it is split in two that
            // run past 360 and below 0. Example: (350, 10) becomes (350, 370) and (-10, 10).
            if (exclusiveLowerBound > exclusiveUpperBound) //Range crosses 0 
            {
                AngleRangeList.Add(new AngleRange(exclusiveLowerBound, exclusiveUpperBound + 360));
                AngleRangeList.Add(new AngleRange(exclusiveLowerBound - 360, exclusiveUpperBound));
            }
            else
            {
                AngleRangeList.Add(new AngleRange(exclusiveLowerBound, exclusiveUpperBound));
            }
        }

        //Can contain angle
        public bool Contains(double angle)
        {
            // True as soon as any part contains the angle; parts that do not match cannot reset
            // it.
            bool res = false;
            foreach (var rangePart in AngleRangeList)
            {
                res |= rangePart.Contains(angle);
            }
            return res;
        }

        //Can contain angle range
        public bool Contains(AngleRangeComposite angleRange)
        {
            // Compares every part of this composite with every part of the other one. The result
            // is true when any pair passes AngleRange.Contains, which also accepts ranges that
            // only partly overlap.
            bool res = false;
            foreach (var rangePart in AngleRangeList)
            {
                foreach (var theirRangePart in angleRange.AngleRangeList)
                {
                    res |= rangePart.Contains(theirRangePart);
                }
            }
            return res;
        }
    }

    public class AngleRange
    {
        /// <summary>
        /// A value this close to a bound, as judged by GeometryUtils.IsFloatsEqual, counts as being
        /// on the bound and is not contained. Example: for (10, 20), 15 is contained, but 10 and 20
        /// are not.
        /// </summary>
        private const double CONTAINED_EPSILON = 0.1;

        public double ExclusiveLowerBound { get; private set; }
        public double ExclusiveUpperBound { get; private set; }

        public AngleRange(double exclusiveLowerBound, double exclusiveUpperBound)
        {
            ExclusiveLowerBound = exclusiveLowerBound;
            ExclusiveUpperBound = exclusiveUpperBound;
        }

        //Can contain angle
        public bool Contains(double angle)
        {
            return (angle > ExclusiveLowerBound && !GeometryUtils.IsFloatsEqual(angle, ExclusiveLowerBound, CONTAINED_EPSILON)) &&
                    (angle < ExclusiveUpperBound && !GeometryUtils.IsFloatsEqual(angle, ExclusiveUpperBound, CONTAINED_EPSILON));
        }

        //Can contain angle range
        public bool Contains(AngleRange angleRange)
        {
            //Check lower bound
            if ((angleRange.ExclusiveLowerBound > ExclusiveLowerBound && !GeometryUtils.IsFloatsEqual(angleRange.ExclusiveLowerBound, ExclusiveLowerBound, CONTAINED_EPSILON)) &&
                (angleRange.ExclusiveLowerBound < ExclusiveUpperBound && !GeometryUtils.IsFloatsEqual(angleRange.ExclusiveLowerBound, ExclusiveUpperBound, CONTAINED_EPSILON))
               )
            {
                // The other range's lower bound lies strictly inside this range. Example: (10, 20)
                // against (15, 30) stops here.
                return true;
            }

            //Check upper bound
            if ((angleRange.ExclusiveUpperBound > ExclusiveLowerBound && !GeometryUtils.IsFloatsEqual(angleRange.ExclusiveUpperBound, ExclusiveLowerBound, CONTAINED_EPSILON)) &&
                (angleRange.ExclusiveUpperBound < ExclusiveUpperBound && !GeometryUtils.IsFloatsEqual(angleRange.ExclusiveUpperBound, ExclusiveUpperBound, CONTAINED_EPSILON))
               )
            {
                // The other range's upper bound lies strictly inside this range, as in (10, 20)
                // against (0, 15).
                return true;
            }

            //Check range inclusion
            if ((ExclusiveLowerBound > angleRange.ExclusiveLowerBound && !GeometryUtils.IsFloatsEqual(angleRange.ExclusiveLowerBound, ExclusiveLowerBound, CONTAINED_EPSILON)) &&
                (ExclusiveLowerBound < angleRange.ExclusiveUpperBound && !GeometryUtils.IsFloatsEqual(angleRange.ExclusiveUpperBound, ExclusiveLowerBound, CONTAINED_EPSILON))
               )
            {
                // This range's lower bound lies strictly inside the other range, so it catches a
                // wider range around this one. Example: (10, 20) against (0, 40) fails both
                // earlier checks and stops here.
                return true;
            }

            //Check range inclusion
            if ((ExclusiveUpperBound > angleRange.ExclusiveLowerBound && !GeometryUtils.IsFloatsEqual(angleRange.ExclusiveLowerBound, ExclusiveUpperBound, CONTAINED_EPSILON)) &&
                (ExclusiveUpperBound < angleRange.ExclusiveUpperBound && !GeometryUtils.IsFloatsEqual(angleRange.ExclusiveUpperBound, ExclusiveUpperBound, CONTAINED_EPSILON))
               )
            {
                // This range's upper bound lies strictly inside the other range.
                return true;
            }

            //Check identical range
            return (GeometryUtils.IsFloatsEqual(angleRange.ExclusiveLowerBound, ExclusiveLowerBound, CONTAINED_EPSILON) &&
                   GeometryUtils.IsFloatsEqual(angleRange.ExclusiveUpperBound, ExclusiveUpperBound, CONTAINED_EPSILON));
        }
    }
}
