/*
 * Wraps BoundingBox so that only points whose Z lies between the two allowed heights, ends
 * included, are passed on to the base AddPoint; any other point is dropped without notice. The
 * four-argument constructor also presets the inherited extent fields.
 */
namespace Talvovik.Common.Geometry
{
    //bounding box with height cuts above and bellow the composite 
    public class HeightTerminatedBoundingBox : BoundingBox
    {
        private double minAllowedZ;
        private double maxAllowedZ;

        public double MinAllowedZ
        {
            get { return minAllowedZ; }
        }

        public double MaxAllowedZ
        {
            get { return maxAllowedZ; }
        }

        public HeightTerminatedBoundingBox(double minZ, double maxZ)
        {
            minAllowedZ = minZ;
            maxAllowedZ = maxZ;
        }

        public HeightTerminatedBoundingBox(Point3D min, Point3D max, double minZ, double maxZ)
        {
            minAllowedZ = minZ;
            maxAllowedZ = maxZ;

            m_min = min;
            m_max = max;
        }

        public override void AddPoint(Point3D p)
        {
            // Each end is accepted when equal within the default tolerance. Example: with limits 0
            // and 10, Z = 10 is added and Z = 12 is skipped.
            if ((p.Z > minAllowedZ || GeometryUtils.IsFloatsEqual(p.Z, minAllowedZ)) 
                && (p.Z < maxAllowedZ || GeometryUtils.IsFloatsEqual(p.Z, maxAllowedZ)))
            {
                base.AddPoint(p);
            }
        }
    }
}
