namespace Talvovik.Common.Utils
{
    using System;

    /// <summary>
    /// Represents the process result. Whether it succeded, aborted, terminated.
    /// </summary>
    [Flags]
    public enum TaskState
    {
        /// <summary>
        /// LastState is None
        /// </summary>
        None = 1,
        /// <summary>
        /// LastState is Ok
        /// </summary>
        Ok = 2,
        /// <summary>
        /// LastState is Error
        /// </summary>
        Error = 4,
        /// <summary>
        /// LastState is Skipped
        /// </summary>
        Skipped = 8,
        /// <summary>
        /// LastState is Canceled
        /// </summary>
        Canceled = 16,
        /// <summary>
        /// LastState is Terminated
        /// </summary>
        Terminated = 32,

        /// <summary>
        /// HighLighted can be OR-ed with any result state, e.g. Error | HighLighted = 68.
        /// </summary>
        HighLighted = 64
    }
}
