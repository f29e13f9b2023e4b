namespace Talvovik.Common.Utils
{
    using System;

    /// <summary>
    /// Logger interface.
    /// </summary>
    public interface ILogger : ILog, IDisposable
    {
        /// <summary>
        /// Gets or sets the logger time stamp.
        /// </summary>
        /// <value>
        /// The logger time stamp.
        /// </value>
        DateTime LoggerTimeStamp { get; set; }

        /// <summary>
        /// Opens the specified filename.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <exception cref="System.Exception">Wrong filename!</exception>
        void Open(String filename);

        /// <summary>
        /// Closes this instance.
        /// </summary>
        void Close();

        /// <summary>
        /// Flushes this instance.
        /// </summary>
        void Flush();
    }
}
