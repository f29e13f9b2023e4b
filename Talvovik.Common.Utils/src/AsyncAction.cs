/*
 * Runs a ProgressibleAction inside the DoWork handler of the base class's background worker. The
 * worker's completion becomes this action's finish, with the failure taken from the worker, from
 * cancellation or from the wrapped action. The wrapped action's progress events are where a
 * pending cancellation is acted on.
 */
using System;
using System.ComponentModel;

namespace Talvovik.Common.Utils
{
    public class AsyncAction : AsyncActionBase
    {
          readonly ProgressibleAction m_action;
          DoWorkEventArgs m_doWorkEventArgs;

          public AsyncAction(ProgressibleAction action)
            : base()
        {
            m_action = action;
            m_action.TaskInProgress+=new ProgressibleTaskEventHandler<ProgressTaskEventArgs>(m_action_TaskInProgress);
        }

        /// <summary>
        /// When the worker has a cancellation pending and the DoWork arguments are already marked
        /// Cancel, the task is marked Canceled and the wrapped action is stopped.
        /// </summary>
        private void m_action_TaskInProgress(object sender, ProgressTaskEventArgs args)
        {
            if (m_backgroundWorker.CancellationPending && m_doWorkEventArgs.Cancel)
            {
                m_doWorkEventArgs.Cancel = true;
                m_action.TaskLastState = TaskState.Canceled;
                m_action.Stop();
            }
        }

        protected override void m_backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A worker error outranks cancellation, which outranks the wrapped action's own
            // failure. A cancelled run was stopped, and Stop has reported the finish already.
            if (e.Error != null)
                FailureException = e.Error;
            else if (e.Cancelled)
                FailureException = new ExceptionBase(" Action was canceled by user");
            else
                FailureException = m_action.FailureException;
            if (!e.Cancelled)
                FireActionFinished();
        }

        /// <summary>
        /// The DoWork arguments are kept for the progress handler, which runs while Execute is in
        /// progress.
        /// </summary>
        protected override void m_backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            FailureException = null;
            m_doWorkEventArgs = e;
            m_action.Execute();
        }
    }

}
