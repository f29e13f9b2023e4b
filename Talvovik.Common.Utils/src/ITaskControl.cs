namespace Talvovik.Common.Utils
{
    using System;

    /// <summary>
    /// Describes a task controller.
    /// </summary>
    public interface ITaskControl
    {
        /// <summary>
        /// Occurs when task handling started.
        /// </summary>
        event EventHandler TaskStartRequested;
        
        /// <summary>
        /// Occurs when task hadnling stopped.
        /// </summary>
        event EventHandler TaskStopRequested;

        /// <summary>
        /// Starts the progress.
        /// </summary>
        void StartProgress();

        /// <summary>
        /// Stops the progress.
        /// </summary>
        void StopProgress();

        /// <summary>
        /// Sends the progress.
        /// </summary>
        /// <param name="total">The total.</param>
        /// <param name="current">The current.</param>
        /// <param name="description">The description.</param>
        void SendProgress(Int32 total, Int32 current, String description);
    }
}
