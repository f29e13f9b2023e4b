/*
 * Drives an ordered list of actions one at a time. The caller calls StartCurrentAction to execute
 * the current action. When that action raises ActionFinished, OnActionFinished moves to the next
 * one or ends the run through OnFinished, and OnReadyForAction then tells the caller to call
 * StartCurrentAction again. OnFinished disposes and clears every action and reports to the
 * subclass through OnFinishedInternal and then either OnFailure or OnFinishSuccess. List and state
 * changes happen under SyncObject, which is taken before the current action's own SyncObject.
 */
using System;
using System.Collections.Generic;

namespace Talvovik.Common.Utils
{
    public class ManagerRemovedException : Exception
    {
        public ManagerRemovedException()
            : base()
        {
        }
    }

    public abstract class ActionManagerBase<T> : IActionManager
    where T : IAction
    {
        #region Constructors

        // this is an Abstract Class and should not be instantiated outside of the class.
        protected ActionManagerBase()
        {
            AllowOperationSwitch = false;
            m_actions = new List<T>();
            // m_stopped stays true until StartAction executes an action, so OnFinished does
            // nothing for a run in which no action was executed.
            m_stopped = true;
            m_executed = false;
            m_isRunningAction = false;
            SyncObject = new object();

        }

        #endregion


        #region Abstract
        abstract public int ID { get; }

        abstract public bool Critical { get; }

        abstract protected void OnFinishSuccess();

        abstract protected void OnFailure(Exception exception);

        abstract protected void OnFinishedInternal(Exception failureException);

        public Exception FailureException { get; protected set; }

        public object SyncObject { get; private set; }
        #endregion


        #region Actions
        public bool AllowOperationSwitch { get; protected set; }

        private readonly List<T> m_actions;

        protected IList<T> Actions
        {
            get
            {
                return m_actions;
            }
        }

        /// <summary>
        /// When false, running past the last action does not end the run. CurrentAction stays null,
        /// StartCurrentAction reports Completed, and the next AddAction makes the new action
        /// current.
        /// </summary>
        virtual protected bool FinishOnLastAction
        {
            get
            {
                return true;
            }
        }

        private T m_currentAction;
        private bool m_isRunningAction;
        protected T m_lastAction;
        protected bool m_stopped;
        private bool m_executed;

        /// <summary>
        /// The setter moves the ActionFinished subscription, so only the current action's finish
        /// reaches OnActionFinished. The object casts make the comparison by reference.
        /// </summary>
        virtual protected T CurrentAction
        {
            get
            {
                return m_currentAction;
            }
            set
            {
                if ((object)m_currentAction != (object)value)
                {
                    if (m_currentAction != null)
                        m_currentAction.ActionFinished -= this.OnActionFinished;
                    m_currentAction = value;
                    if (m_currentAction != null)
                        m_currentAction.ActionFinished += this.OnActionFinished;
                }
            }
        }

        protected virtual void AddAction(params T[] actions)
        {
            lock (SyncObject)
            {
                foreach (var action in actions)
                {
                    AddAction(action, -1);
                }
            }
        }
        /// <summary>
        /// The first action added while none is current becomes current. An index of -1 appends,
        /// and adding an action already in the list throws.
        /// </summary>
        protected virtual void AddAction(T action, int index)
        {
            lock (SyncObject)
            {
                if (CurrentAction == null)
                    CurrentAction = action;
                if (m_actions.Contains(action))
                    

                    throw new Exception("Can't add same action twice");
                if (index >= 0)
                    m_actions.Insert(index, action);
                else
                    m_actions.Add(action);
            }
        }

        /// <summary>
        /// Removing the current action, compared with Equals, throws. Any other action is simply
        /// taken out of the list.
        /// </summary>
        protected virtual void RemoveAction(T action)
        {
            lock (SyncObject)
            {
                if (CurrentAction != null)
                {
                    if (CurrentAction.Equals(action))
                        throw new Exception("Can't remove a running action");
                }
                m_actions.Remove(action);
            }
        }
        #endregion


        #region IActionManager Members
        public event EventHandler OnReadyForAction;

        /// <summary>
        /// OnFirstExecuteRequest runs once, inside the lock, before the first start.
        /// </summary>
        public virtual ActionState StartCurrentAction()
        {
            ActionState state;
            lock (SyncObject)
            {
                if (!m_executed)
                {

                    OnFirstExecuteRequest();
                    
                    m_executed = true;
                }

                state = StartCurrentActionInternal();
            }
            return state;
        }
        #endregion

        #region abstract
       
        /// <summary>
        /// ClearCurrentAction unsubscribes before the action is stopped, so its finish never
        /// reaches OnActionFinished. The manager does not advance, and the next StartCurrentAction
        /// reports GetLastActionState.
        /// </summary>
        public virtual void SkipCurrentAction()
        {
            lock (SyncObject)
            {
                StopCurrentAction();
            }
        }

        virtual protected ActionState StartCurrentActionInternal()
        {
            ActionState state;
            if (CurrentAction == null)
                state = GetLastActionState();
            else
            {
                lock (CurrentAction.SyncObject)
                {
                    state = StartAction(CurrentAction);
                }
            }
            return state;
        }

        virtual protected void StopCurrentAction()
        {
            IAction runningAction = ClearCurrentAction();
            if (runningAction != null)
                runningAction.Stop();
        }

        /// <summary>
        /// The cleared action is kept in m_lastAction for GetLastActionState. Resetting
        /// m_isRunningAction lets StartAction execute the next action.
        /// </summary>
        protected IAction ClearCurrentAction()
        {
            IAction runningAction = null;
            m_isRunningAction = false;
            if (CurrentAction != null)
            {
                m_lastAction = CurrentAction;
                runningAction = CurrentAction;
                CurrentAction = default(T);
            }
            return runningAction;
        }
        #endregion

        #region Stop
        virtual public void Stop()
        {
            Stop(new Exception("Stop requested. "));
        }

        /// <summary>
        /// Only a current action in the Started state is stopped. OnFinished(e) is called either
        /// way, and it does nothing unless an action was executed since the last finish.
        /// </summary>
        virtual public void Stop(Exception e)
        {
            lock (SyncObject)
            {
                if (CurrentAction != null)
                {
                    if (CurrentAction.State == ActionState.Started)
                    {
                        CurrentAction.ActionFinished -= this.OnActionFinished;
                        StopCurrentAction();
                    }
                }
                OnFinished(e);
            }
            FireOnReadyForAction();
        }

        #endregion

        /// <summary>
        /// With FinishOnLastAction, a last action in Error gives Error and anything else gives
        /// FinishedAll. Without it the result is Completed.
        /// </summary>
        protected ActionState GetLastActionState()
        {
            var state = FinishOnLastAction ? (m_lastAction != null && m_lastAction.State == ActionState.Error ? ActionState.Error : ActionState.FinishedAll) : ActionState.Completed;
            return state;
        }

        #region override set action state

        

        /// <summary>
        /// Executes only when the action is not already Started and no action is marked running, so
        /// repeated calls while one runs just return Started. A result other than Started, such as
        /// Blocked, clears the running flag so the next call executes the action again.
        /// </summary>
        protected ActionState StartAction(IAction action)
        {
            ActionState state = ActionState.Started;
            if (action.State != ActionState.Started && !m_isRunningAction)
            {
                m_stopped = false;
                m_isRunningAction = true;
                state = action.Execute();
                if (state != ActionState.Started)
                    m_isRunningAction = false;
            }
            return state;
        }
        virtual protected void OnFirstExecuteRequest() 
        { 
        }


        #endregion

        

        /// <summary>
        /// ResetActions disposes and drops every action before OnFinishedInternal runs. If that
        /// hook throws, its exception replaces or wraps the failure passed to OnFailure, while
        /// FailureException keeps the original argument. For example, failure X with a hook
        /// throwing Y calls OnFailure with a new exception that has X's message and Y as its inner
        /// exception.
        /// </summary>
        protected virtual void OnFinished(Exception failureException)
        {
            if (!m_stopped)
            {
                FailureException = failureException;
                CurrentAction = default(T);
                AllowOperationSwitch = true;
                ResetActions();
                try
                {
                    OnFinishedInternal(failureException);
                }
                catch (Exception exc)
                {
                    if (failureException != null)
                        failureException = new Exception(failureException.Message, exc);
                    else
                        failureException = exc;
                }
                if (failureException != null)
                    OnFailure(failureException);
                else
                    OnFinishSuccess();

            }
            m_stopped = true;
        }

        /// <summary>
        /// An action missing from the list stops the manager. A temporary action is removed, and
        /// the action before it becomes current again. Otherwise the next action becomes current
        /// when one exists, the finished action has no failure or does not stop on failure, and it
        /// did not finish Blocked. Failing that, a failure or FinishOnLastAction ends the run with
        /// the action's failure; for example, with three actions, a failure in the second with
        /// StopOnFailure true ends the run. OnReadyForAction is raised from the finally block in
        /// every case.
        /// </summary>
        private void OnActionFinished(IAction action)
        {
            try
            {
                lock (SyncObject)
                {
                    int index = Actions.IndexOf((T)action);
                    if (index == -1)
                    {
                        Stop(new Exception("Invalid action. Was not found in actions list."));
                        return;
                    }
                    action.ActionFinished -= new ActionEventHandler(OnActionFinished);
                    ClearCurrentAction();
                    if (IsTemporaryAction((T)action))
                    {
                        RemoveAction((T)action);
                        CurrentAction = Actions[index-1];
                    }
                    else
                    {
                        index++;
                        if (index < Actions.Count && (action.FailureException == null || !action.StopOnFailure) && action.State!=ActionState.Blocked)
                        {
                            //all good. continue
                            CurrentAction = Actions[index];
                        }
                        else if (action.FailureException != null || FinishOnLastAction)
                        {
                            var exception = action.FailureException;
                            OnFinished(exception);
                        }
                    }
                }
            }
            finally
            {
                FireOnReadyForAction();
            }
        }

        protected void FireOnReadyForAction()
        {
            if (OnReadyForAction != null)
                OnReadyForAction(this, null);
        }

        virtual protected bool IsTemporaryAction(T action)
        {
            return false;
        }

        protected virtual void ResetActions()
        {
            lock (SyncObject)
            {
                foreach (var action in m_actions)
                    action.Dispose();
                m_actions.Clear();
            }
        }
    }
}
