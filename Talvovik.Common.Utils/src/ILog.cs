namespace Talvovik.Common.Utils
{
    using System;

    /// <summary>
    /// Log interface fro machine vision project.
    /// </summary>
    public interface ILog : IDisposable
    {
        /// <summary>
        /// Logs the specified severity.
        /// </summary>
        /// <param name="severity">The severity.</param>
        /// <param name="message">The message.</param>
        void Log(Logger.Severity severity, string message);

        /// <summary>
        /// Logs the specified exc.
        /// </summary>
        /// <param name="exc">The exc.</param>
        void Log(Exception exc);

        /// <summary>
        /// Logs the specified severity.
        /// </summary>
        /// <param name="severity">The severity.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        void Log(Logger.Severity severity, String message, params String[] args);

        /// <summary>
        /// Gets the log filename.
        /// </summary>
        /// <value>
        /// The log filename.
        /// </value>
        String LogFilename { get; }
    }

    /// <summary>
    /// Log entry contract; the timestamp lets entries be ordered by when they were produced rather
    /// than when they were written.
    /// </summary>
    public interface ILogObject
    {
        /// <summary>
        /// Gets the time stamp.
        /// </summary>
        /// <value>
        /// The time stamp.
        /// </value>
        DateTime TimeStamp { get; }
    }
}
