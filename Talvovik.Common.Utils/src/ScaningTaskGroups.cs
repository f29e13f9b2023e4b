/*
 * Holds scanning group names as const strings, which are copied into every caller at compile time.
 */
namespace Talvovik.Common.Utils
{
    using System;

    /// <summary>
    /// Represents an init. objects group.
    /// </summary>
    public static class ScaningTaskGroups
    {
        public const String Name = "Scanning Diagnostic";
        public const String General = "Calibration Ball Scanning";
        public const String Scanning = "Scanning";
        public const String BallsCentersTest = "Balls Centers Test";
        public const String ThermalCalibration = "Thermal Calibration";
        public const String Balls3CentersTest = "Balls 3 Centers Test";
        public const String QCLocatorsTest = "QC Locators Test";
        /// <summary>
        /// Same text as SignalTaskGroups.Files, so comparing values alone cannot tell the two
        /// apart.
        /// </summary>
        public const String Files = "Files";
    }
}
