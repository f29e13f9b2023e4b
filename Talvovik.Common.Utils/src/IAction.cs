using System;

namespace Talvovik.Common.Utils
{
    /// <summary>
    /// An action that an action manager executes.
    /// </summary>
    public interface IAction : IDisposable
    {
        /// <summary>
        /// Executes the action and returns its state.
        /// </summary>
        ActionState Execute();

        /// <summary>
        /// Stops the action.
        /// </summary>
        void Stop();

        /// <summary>
        /// Raised when the action has finished.
        /// </summary>
        event ActionEventHandler ActionFinished;

        /// <summary>
        /// Gets the exception the action failed with, or null.
        /// </summary>
        Exception FailureException { get; }

        /// <summary>
        /// Gets a value indicating whether a failure of this action stops its manager.
        /// </summary>
        bool StopOnFailure { get; }

        /// <summary>
        /// Gets the state of the action.
        /// </summary>
        ActionState State { get; }

        /// <summary>
        /// Gets the object the action synchronizes on.
        /// </summary>
        object SyncObject { get; }
    }
}
