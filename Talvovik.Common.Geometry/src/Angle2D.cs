/*
 * Holds two angles, one about X and one about Y, each kept in both degrees and radians. Every
 * setter stores the unit it is given and converts into the other through GeometryUtils, so reading
 * either unit returns the value set last. A default instance is all zero and so also consistent.
 */
using System.Linq;

namespace Talvovik.Common.Geometry
{
    /// <summary>
    /// Represents an angle from X and Y axises
    /// </summary>
    public struct Angle2D
    {
        /// <summary>
        /// Each degree field is paired with a radian field; write only through the properties so
        /// the two stay matched.
        /// </summary>
        private double m_degX;
        private double m_radX;
        private double m_degY;
        private double m_radY;

        public double DegX
        {
            get { return m_degX; }
            set { m_degX = value; m_radX = GeometryUtils.DegreesToRadians(value); }
        }

        public double RadX
        {
            get { return m_radX; }
            set { m_radX = value; m_degX = GeometryUtils.RadiansToDegrees(value); }
        }

        public double DegY
        {
            get { return m_degY; }
            set { m_degY = value; m_radY = GeometryUtils.DegreesToRadians(value); }
        }

        public double RadY
        {
            get { return m_radY; }
            set { m_radY = value; m_degY = GeometryUtils.RadiansToDegrees(value); }
        }

        public override string ToString()
        {
            return $"({DegX:F5}, {DegY:F5})";
        }
    }
}
