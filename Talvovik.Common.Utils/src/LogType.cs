namespace Talvovik.Common.Utils
{
    using System;

    /// <summary>
    /// Represents a type of logging.
    /// </summary>
    [Flags]
    public enum LogType : byte
    {
        /// <summary>
        /// Bit values, so Regular and Critical can be combined; None is zero.
        /// </summary>
        None = 0,
        Regular = 1,
        Critical = 2
    }
}
