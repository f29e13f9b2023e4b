namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Represents a type of Motorized diagnostic group.
    /// </summary>
    public enum MotorizedDiagnosticObjectType
    {
        /// <summary>
        /// Explicit values; keep them stable if they are stored.
        /// </summary>
        General = 0,
        Calibration = 1
    }
}
