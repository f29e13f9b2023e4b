/*
 * Runs any IAction inside the DoWork handler of the base class's background worker. The wrapped
 * action's Execute result becomes this action's State, and its failure is taken when the worker
 * completes. Until DoWork has run once, IsRunning and Finished both report false whatever State
 * holds.
 */
using System;
using System.ComponentModel;

namespace Talvovik.Common.Utils
{
    public class AsyncActionWrapper<T> : AsyncActionBase
        where T : IAction
    {
        bool m_isFirstRun;
        protected readonly T m_action;

        public AsyncActionWrapper(T action)
            : base()
        {
            m_action = action;
            m_isFirstRun = true;
        }


        public override bool IsRunning
        {
            get
            {
                return !m_isFirstRun && base.IsRunning;
            }
        }
        public override bool Finished
        {
            get
            {
                return !m_isFirstRun && base.Finished;
            }
        }
        
        protected override ActionState ExecuteInternal()
        {
            State = base.ExecuteInternal();
            return State;
        }

        protected override void m_backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A worker error outranks cancellation, which outranks the wrapped action's own
            // failure. A cancelled run was stopped, and Stop has reported the finish already.
            if (e.Error != null)
                FailureException = e.Error;
            else if (e.Cancelled)
                FailureException = new ExceptionBase("Action was canceled by user");
            else
                FailureException = m_action.FailureException;
            if (!e.Cancelled)
                FireActionFinished();
        }

        /// <summary>
        /// DoWorkInternal is a hook that runs before the wrapped action. State then takes the
        /// wrapped action's result, such as Blocked when an ActionResourceLock cannot lock its
        /// resource.
        /// </summary>
        protected override void m_backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            m_isFirstRun = false;
            FailureException = null;
            DoWorkInternal();
            
            

            State = m_action.Execute();
        }

        protected  virtual void DoWorkInternal()
        {
        }
    }

}
