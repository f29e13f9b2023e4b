namespace Talvovik.Common.Utils
{
    /// <summary>
    /// The state of an action, as reported by its Execute and read by the action managers.
    /// A new action holds none of these until it is started.
    /// </summary>
    public enum ActionState
    {
        /// <summary>
        /// The action was started; its result will come later.
        /// </summary>
        Started = 1,

        /// <summary>
        /// The action cannot run in the current state (e.g. its resource is locked).
        /// </summary>
        Blocked,

        /// <summary>
        /// The action finished successfully.
        /// </summary>
        Completed,

        /// <summary>
        /// The manager has finished all of its actions.
        /// </summary>
        FinishedAll,

        /// <summary>
        /// The action failed.
        /// </summary>
        Error
    }
}
