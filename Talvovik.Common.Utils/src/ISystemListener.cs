namespace Talvovik.Common.Utils
{
    using System;

    /// <summary>
    /// Represents a system listener.
    /// </summary>
    public interface ISystemListener : IDisposable
    {
        /// <summary>
        /// Occurs when a system watcher event has occured.
        /// </summary>
        event SystemWatcherEventHandler<SystemWatcherEventArgs> EventOccured;

        /// <summary>
        /// Starts the listen.
        /// </summary>
        void StartListen( );

        /// <summary>
        /// Stops the listen.
        /// </summary>
        void StopListen( );
    }
}
