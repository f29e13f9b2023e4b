namespace Talvovik.Common.Geometry
{
    /// <summary>
    /// The inverse is an IMirrorInvTransformation, which has the same properties but no
    /// CalcInverse. It cannot be inverted again through this interface.
    /// </summary>
    public interface IMirrorTransformation
    {
        /// <summary>
        ///Gets/Sets the maximum distance from the mirror center to it's edge
        /// </summary>
        float LensDistanceMax { get; set; }

        /// <summary>
        ///Gets/Sets the shifting values for x,y and z
        /// </summary>
        Point3D Shift { get; set; }

        /// <summary>
        ///Gets/Sets a three-dimensional vector representing the transformation matrix to be multiplied by the origin point
        /// </summary>
        Point3D Transform { get; set; }

        /// <summary>
        ///The function create the inverse transformation matrix
        /// </summary>
        IMirrorInvTransformation CalcInverse();
    }


    /// <summary>
    /// Holds the result of CalcInverse: the same three values with an inverted Transform.
    /// </summary>
    public interface IMirrorInvTransformation
    {
        /// <summary>
        ///Gets/Sets the maximum distance from the mirror center to it's edge
        /// </summary>
        float LensDistanceMax { get; set; }

        /// <summary>
        ///Gets/Sets the shifting values for x,y and z
        /// </summary>
        Point3D Shift { get; set; }

        /// <summary>
        ///Gets/Sets a three-dimensional vector representing the transformation matrix to be multiplied by the origin point
        /// </summary>
        Point3D Transform { get; set; }
    }

    /// <summary>
    /// A struct with all data gathered by the deviation analysis module
    /// </summary>
    public struct DeviationResult
    {
        /// <summary>
        /// The standard deviation
        /// </summary>
        public double Sdv;

        /// <summary>
        /// The positive deviation average
        /// </summary>
        public double PositiveAvg;

        /// <summary>
        /// The negative deviation average
        /// </summary>
        public double NegativeAvg;

        /// <summary>
        /// The percentage of points within 20um from the local plane
        /// </summary>
        public float Within20um;
    }

}
