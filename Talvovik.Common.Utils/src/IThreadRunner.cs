namespace Talvovik.Common.Utils
{
    using System;

    /// <summary>
    /// Describes a thread runner interface.
    /// </summary>
    public interface IThreadRunner
    {
        /// <summary>
        /// Gets or sets the run objects.
        /// </summary>
        /// <value>
        /// The run objects.
        /// </value>
        Int32 RunObjects { get; set; }

        /// <summary>
        /// Runs an object.
        /// </summary>
        /// <param name="data">The data.</param>
        void Run(Object data);

        /// <summary>
        /// Stops this instance.
        /// </summary>
        void Stop();
    }
}
