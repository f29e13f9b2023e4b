/*
 * Returns the larger of two double, float or int values; y is returned on a tie and whenever
 * either double or float is NaN, because x > y is then false.
 */
using System;

namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Summary description for Math.
    /// </summary>

    public class MathUtils
    {
        public static double Max(double x, double y)
        {
            return (x > y) ? x: y;
        }

        public static float Max(float x, float y)
        {
            return (x > y) ? x: y;
        }

        public static int Max(int x, int y)
        {
            return (x > y) ? x: y;
        }
    }

}
