namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Represents a main form foreground state.
    /// </summary>
    public enum MainFormForegroundState
    {
        /// <summary>
        /// None means no foreground state has been set yet.
        /// </summary>
        None,
        Foreground,
        Background
    }

    /// <summary>
    /// Represents a main form process state.
    /// The process state is like worker state. If a thread is working, the processState is Active if not the processState is Inactive
    /// </summary>
    public enum MainFormProcessState
    {
        /// <summary>
        /// Active while a worker thread is running, Inactive otherwise.
        /// </summary>
        Active,
        Inactive
    }
}
