/*
 * Lists signal diagnostic kinds, with General at zero as the default value.
 */
namespace Talvovik.Common.Utils
{
    public enum SignalDiagnosticObjectType
    {
        General = 0,
        SignalCalibrationBall = 1,
        SignalGypsumTarget = 2,
        SignalLaserPower = 3
    }
}
