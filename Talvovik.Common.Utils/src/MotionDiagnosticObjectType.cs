namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Represents a type of Motion diagnostic group.
    /// </summary>
    public enum MotionDiagnosticObjectType
    {
        /// <summary>
        /// Explicit values; MotionMHController was given the next free number, 5.
        /// </summary>
        MotionDiagnostic = 0,
        MotionPolygonDiagnostic = 1,
		MotionYController = 2,
        MotionXController = 3,
        MotionBallPositions = 4,
        MotionMHController = 5
    }
}
