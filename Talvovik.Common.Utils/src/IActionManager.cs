using System;

namespace Talvovik.Common.Utils
{
    /// <summary>
    /// A manager of a list of actions, driven by the ActionsScheduler.
    /// </summary>
    public interface IActionManager
    {
        /// <summary>
        /// Gets the ID of the manager.
        /// </summary>
        int ID { get; }

        /// <summary>
        /// Gets a value indicating whether a failure of this manager stops the scheduler.
        /// </summary>
        bool Critical { get; }

        /// <summary>
        /// Raised when the manager is ready to start its next action.
        /// </summary>
        event EventHandler OnReadyForAction;

        /// <summary>
        /// Starts the current action and returns its state.
        /// </summary>
        ActionState StartCurrentAction();

        /// <summary>
        /// Stops the manager.
        /// </summary>
        void Stop();

        /// <summary>
        /// Stops the manager with the given failure.
        /// </summary>
        void Stop(Exception e);

        /// <summary>
        /// Gets the exception the manager failed with, or null.
        /// </summary>
        Exception FailureException { get; }

        /// <summary>
        /// Gets the object the manager synchronizes on.
        /// </summary>
        object SyncObject { get; }

        /// <summary>
        /// Gets a value indicating whether the scheduler may switch to another operation.
        /// </summary>
        bool AllowOperationSwitch { get; }
    }
}
