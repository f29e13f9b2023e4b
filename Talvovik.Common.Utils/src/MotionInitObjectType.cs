namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Represents an init. objects group.
    /// </summary>
    public enum MotionInitObjectType
    {
        /// <summary>
        /// Explicit values; keep them stable if they are stored or used as keys.
        /// </summary>
        MotionXY = 0,
        MotionLoadPosition = 1,
        MotionStop = 2,
        MotionMirrorPolygon = 3,
        MotionMirrorPolygonHomePosition = 4
    }
}
