namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Represents a type of Motorized holder diagnostic group.
    /// </summary>
    public enum MotorizedHolderDiagnosticObjectType
    {
        /// <summary>
        /// Single member; its value is fixed at zero.
        /// </summary>
        Calibration = 0
    }
}
