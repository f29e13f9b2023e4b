/*
 * Describes an orientation as a rotation angle about an axis placed at an origin.
 * OrientationReference holds the origin and the axis, and Orientation adds the angle, which its
 * constructors take in degrees and store unchanged. isIdentity compares with exact equality
 * against Identity: a zero origin, the (0, 0, 1) axis and angle 0. An angle of 360 or a tiny
 * nonzero angle is therefore not identity, and neither is an Orientation built from
 * OrientationReference.Empty, whose axis is zero.
 */
namespace Talvovik.Common.Geometry
{
    /// <summary>
    /// Represents a rigid transformation reference
    /// </summary>
    public struct OrientationReference
    {
        /// <summary>
        /// The point the rotation axis passes through.
        /// </summary>
        public Point3D AbsoluteOrigin;
        /// <summary>
        /// Direction of the axis. Empty leaves it zero, which isIdentity does not treat as the
        /// identity axis.
        /// </summary>
        public Point3D RotationAxis;

        public OrientationReference(Point3D origin, Point3D axis)
        {
            AbsoluteOrigin = origin;
            RotationAxis = axis;
        }

        /// <summary>
        /// An empty Orientation 
        /// </summary>
        public static readonly OrientationReference Empty = new OrientationReference(new Point3D(0.0, 0.0, 0.0), new Point3D(0.0, 0.0, 0.0));
    }

    /// <summary>
    /// Represents a rigid transformation
    /// </summary>
    public struct Orientation
    {
        /// <summary>
        /// Axis of the rotation.
        /// </summary>
        public OrientationReference Reference;

        /// <summary>
        /// The starting angle of the first puff. 
        /// </summary>
        public float RotationAngle;

        public Orientation(Point3D origin, Point3D axis, float angleDegree)
        {
            Reference = new OrientationReference(origin, axis);
            this.RotationAngle = angleDegree;
        }

        public Orientation(OrientationReference orientationReference, float angleDegree)
        {
            // Builds a new reference from the given one's fields; as struct values they are
            // copied.
            Reference = new OrientationReference(orientationReference.AbsoluteOrigin,
                                                               orientationReference.RotationAxis);
            this.RotationAngle = angleDegree;
        }

        public Orientation(Orientation other)
        {
            Reference = new OrientationReference(other.Reference.AbsoluteOrigin,
                                                               other.Reference.RotationAxis);
            this.RotationAngle = other.RotationAngle;
        }

        public bool isIdentity()
        {
            // All three parts must match exactly, with no tolerance.
            return (Orientation.Identity.RotationAngle == RotationAngle) &&
                    (Reference.RotationAxis == Orientation.Identity.Reference.RotationAxis) &&
                    (Reference.AbsoluteOrigin == Orientation.Identity.Reference.AbsoluteOrigin);
        }

        /// <summary>
        /// An identity Orientation struct
        /// </summary>
        public static readonly Orientation Identity = new Orientation(new Point3D(0.0, 0.0, 0.0),
                                                                         new Point3D(0.0, 0.0, 1.0), 0.0f);
    }
}
