/*
 * Holds signal group names as const strings; Files has the same text as ScaningTaskGroups.Files.
 */
namespace Talvovik.Common.Utils
{
    using System;

    /// <summary>
    /// Represents an init. objects group.
    /// </summary>
    public static class SignalTaskGroups
    {
        public const String General = "Calibration Ball Signal";
        public const String Materials = "Materials";
        public const String Signal = "Signal";
        public const String Files = "Files";
    }
}
