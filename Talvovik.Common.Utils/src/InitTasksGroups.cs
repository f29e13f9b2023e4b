namespace Talvovik.Common.Utils
{
    using System;

    /// <summary>
    /// Represents an init. objects group.
    /// </summary>
    [Flags]
    public enum InitTasksGroups
    {
        /// <summary>
        /// Data Processing Modules
        /// </summary>
        DataProcessingModules = 1,
        /// <summary>
        /// With [Flags] each member has a bit of its own, so members combine with bitwise OR.
        /// </summary>
        Smart = 2,
        Motion = 4,
        System = 8,
        Video = 16,
        Scanner = 32,
        Modules = 64
    }
}
