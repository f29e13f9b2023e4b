namespace Talvovik.Common.Utils
{
    using System;

    /// <summary>
    /// Represents an interface which enables progress handling
    /// </summary>
    public interface IProgressHandler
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
        /// Sends the progress.
        /// </summary>
        /// <param name="total">The total.</param>
        /// <param name="current">The current.</param>
        /// <param name="description">The description.</param>
        void SendProgress(Int32 total, Int32 current, String description);

        /// <summary>
        /// Starts the progress.
        /// </summary>
        void StartProgress();

        /// <summary>
        /// Stops the progress.
        /// </summary>
        void StopProgress();
    }
}
