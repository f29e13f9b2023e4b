/*
 * Numbers the scanning init objects explicitly from 0 to 7, so reordering members leaves each
 * value unchanged.
 */
namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Represents an init. objects group.
    /// </summary>
    public enum ScanningInitObjectType
    {
        ScanningGeneral = 0,
        FitCalibrationBall = 1,
        ScanningCalibrationBall = 2,
        OpdFiles = 3,
        TestBallFile = 4,
        ScanningUserTermination = 5,
        ScanningState = 6,
        ScanningCalibrationJig = 7
    }
}
