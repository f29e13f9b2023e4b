/*
 * Supplies the common life cycle of an action. Execute runs the subclass's DoExecute under
 * SyncObject, and the subclass later ends the action through FireActionFinished, which raises
 * OnBeforeActionFinished, fixes the final State and raises ActionFinished. A recorded
 * FailureException turns the final state into Error, whatever state was requested. Stop and Block
 * end an action early through the subclass's StopInternal, then report the finish themselves
 * outside the lock.
 */
using System;

namespace Talvovik.Common.Utils
{
    public abstract class ActionBase : IAction
    {


        public ActionBase()
        {
            SyncObject = new object();
            // Defaults to true. ActionManagerBase reads it to decide whether a failed action halts
            // its sequence.
            StopOnFailure = true;
        }

        #region Execution
        /// <summary>
        /// Returns whatever State DoExecute set, for example Blocked when a resource could not be
        /// locked, or Started when the work goes on in another thread.
        /// </summary>
        public ActionState Execute()
        {
            lock (SyncObject)
            {
                FailureException = null;
                DoExecute();
            }
            return State;
        }

        abstract protected void DoExecute();
        #endregion

        #region Stop

        /// <summary>
        /// Its result is the state Block reports, unless the hook or StopInternal throws, in which
        /// case Error is reported.
        /// </summary>
        protected virtual ActionState OnBeforeActionBlocked()
        {
            return ActionState.Blocked;
        }
        public virtual void Block()
        {
            ActionState state;
            lock (SyncObject)
            {
                try
                {
                    state = OnBeforeActionBlocked();
                    StopInternal();
                }
                catch (Exception exc)
                {
                    FailureException = exc;
                    state = ActionState.Error;
                }
            }
            FireActionFinished(state);
        }
        public virtual void Stop()
        {
            lock (SyncObject)
            {
                try
                {
                    StopInternal();
                    // Setting a failure makes the finished state Error, so a stopped action never
                    // reads as Completed. A failure already recorded, such as a start handler's, is
                    // kept.
                    if (FailureException == null)
                        FailureException = new Exception("Stop requested");
                }
                catch (Exception exc)
                {
                    FailureException = exc;
                }
            }
            FireActionFinished();
        }
        abstract protected void StopInternal();
        
        #endregion

        #region Fire Action Finished

        protected void FireActionFinished()
        {
            FireActionFinished(ActionState.Completed);
        }
        /// <summary>
        /// Before-finish handlers run first so that a failure they throw still turns this finish
        /// into Error. For example, Completed requested while a handler throws ends as Error.
        /// </summary>
        protected virtual void FireActionFinished(ActionState state)
        {
            FireOnBeforeActionFinished();
            State = FailureException != null ? ActionState.Error : state;
            FireActionFinishedInternal();
        }

        protected virtual void FireActionFinishedInternal()
        {
            if (ActionFinished != null)
                ActionFinished.Invoke(this);
        }

        /// <summary>
        /// Exceptions from handlers are kept as the failure instead of propagating, so the finish
        /// sequence goes on to set State and raise ActionFinished.
        /// </summary>
        protected virtual void FireOnBeforeActionFinished()
        {
            try
            {
                if (OnBeforeActionFinished != null)
                    OnBeforeActionFinished.Invoke(this);
            }
            catch (Exception exc)
            {
                FailureException = exc;
            }
        }

        /// <summary>
        /// State becomes Started only after every start handler returns. If one throws, Stop ends
        /// the action at once, and it finishes as Error with that exception.
        /// </summary>
        protected virtual void FireOnBeforeActionStart()
        {
            try
            {
                if (OnBeforeActionStart != null)
                    OnBeforeActionStart.Invoke(this);
                State = ActionState.Started;
            }
            catch (Exception exc)
            {
                FailureException = exc;
                Stop();
            }
        }


        #endregion

        #region Members

        public object SyncObject { get; private set; }

        private ActionState m_state;
        public virtual bool IsRunning
        {
            get 
            {
                return State == ActionState.Started;
            }
        }
        public bool StopOnFailure { get; set; }
        public Exception FailureException { get; protected set; }

        public ActionState State
        {
            get
            {
                return m_state;
            }
            // Locks SyncObject, which Monitor lets the same thread re-enter, so State can be set
            // from inside Execute, Stop or Block.
            protected set
            {
                lock (SyncObject)
                {
                    if (m_state != value)
                        m_state = value;
                }
            }
        }

        /// <summary>
        /// Started and Blocked count as unfinished. Any state not listed makes the getter throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public virtual bool Finished
        {
            get
            {
                bool finished = false;
                switch (State)
                {
                    case ActionState.Started:
                    case ActionState.Blocked:
                        finished = false;
                        break;
                    case ActionState.FinishedAll:
                    case ActionState.Completed:
                    case ActionState.Error:
                        finished = true;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("Unknown Action State");
                }
                return finished;
            }
        }
        #endregion

        #region Events

        public event ActionEventHandler ActionFinished;

        public event ActionEventHandler OnBeforeActionFinished;

        public event ActionEventHandler OnBeforeActionStart;

        #endregion

        #region IDisposable
        public abstract void Dispose();
        #endregion

    }
}
