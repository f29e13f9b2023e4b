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
        DataProcessingModules ,
        /// <summary>
        /// With [Flags] but no explicit values these members count 0, 1, 2, 3..., so combining them
        /// with bitwise OR gives ambiguous results.
        /// </summary>
        Smart ,
        Motion ,
        System,
        Video,
        Scanner,
        Modules
    }
}
