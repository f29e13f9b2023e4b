namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Represents a non-modal task ability. 
    /// </summary>
    public interface IProgressibleTask
    {
        /// <summary>
        /// Occurs when a task started.
        /// </summary>
        event ProgressibleTaskEventHandler<ProgressTaskEventArgs> TaskStarted;

        /// <summary>
        /// Occurs when a task finished.
        /// </summary>
        event ProgressibleTaskEventHandler<ProgressTaskEventArgs> TaskFinished;

        /// <summary>
        /// Occurs when a task canceled.
        /// </summary>
        event ProgressibleTaskEventHandler<ProgressTaskEventArgs> TaskCanceled;

        /// <summary>
        /// Occurs when a task terminated.
        /// </summary>
        event ProgressibleTaskEventHandler<ProgressTaskEventArgs> TaskTerminated;

        /// <summary>
        /// Occurs when a task failed.
        /// </summary>
        event ProgressibleTaskEventHandler<FailedTaskEventArgs> TaskFailed;

        /// <summary>
        /// Occurs when a task working.
        /// </summary>
        event ProgressibleTaskEventHandler<ProgressTaskEventArgs> TaskInProgress;

        /// <summary>
        /// Occurs when a task skipped.
        /// </summary>
        event ProgressibleTaskEventHandler<System.EventArgs> TaskSkipped;

        /// <summary>
        /// Occurs when a task posts any needed information.
        /// </summary>
        event ProgressibleTaskEventHandler<ProgressTaskEventArgs> TaskInfo;

        /// <summary>
        /// Occurs when a task requests a modal dialogue to be show.
        /// </summary>
        event ProgressibleTaskEventHandler<ProgressTaskBlockingEventArgs> TaskBlockingRequest;

        /// <summary>
        /// Occurs when a task requests a modal dialogue to be show.
        /// </summary>
        event ProgressibleTaskEventHandler<ProgressTaskBlockingEventArgs> BeforeTaskBlockingRequest;

        /// <summary>
        /// Occurs when a task requests a modal dialogue to be show.
        /// </summary>
        event ProgressibleTaskEventHandler<ProgressTaskBlockingEventArgs> AfterTaskBlockingRequest;

        /// <summary>
        /// Gets or sets the state of the task last.
        /// It is used for logging purposes, so the task publisher can set any additional
        /// information about current task.
        /// </summary>
        /// <value>
        /// The state of the task last.
        /// </value>
        TaskState TaskLastState { get; set;}

        /// <summary>
        /// Gets the additional task last state.
        /// It is used for logging purposes, so the task publisher can set any additional
        /// information about current task. This time it should be an object.
        /// </summary>
        /// <value>
        /// The additional task last state.
        /// </value>
        TaskState AdditionalTaskLastState { get;}

        /// <summary>
        /// Gets or sets the task error.
        /// </summary>
        IError Error { get; set; }
    }
}
