/*
 * Runs the subclass's DoWork on a thread-pool thread through a delegate BeginInvoke while the
 * resource lock from ActionResourceLock is held. When DoWork returns, OnWorkFinished ends the
 * invocation and reports the finish, unless Stop or Dispose has already ended it. m_invoker being
 * null is the shared signal that the invocation has been ended.
 */
using System;
using System.Threading;

namespace Talvovik.Common.Utils
{
    public abstract class ActionAsyncInvoke : ActionResourceLock
    {
        ThreadStart m_invoker;
        IAsyncResult m_asyncResult;

        abstract protected void DoWork();

        protected ActionAsyncInvoke(ILockingResource resource)
            : base(resource)
        {
            m_invoker = null;
            m_asyncResult = null;
        }


        protected override ActionState ExecuteInternal()
        {
            FailureException = null;
            m_invoker = new ThreadStart(DoWork);
            // OnWorkFinished is called on the worker thread after DoWork returns, which can be
            // well after Started has been returned here.
            m_asyncResult = m_invoker.BeginInvoke(new AsyncCallback(OnWorkFinished), null);
            return ActionState.Started;
        }
        private void OnWorkFinished(IAsyncResult result)
        {
            // EndInvoke runs under SyncObject so it does not race with Stop or Dispose clearing
            // the invoker. Once Stop has ended the work it has also reported the finish.
            bool stopped;
            lock (SyncObject)
            {
                stopped = m_invoker == null;
                EndInvoke();
            }
            if (!stopped)
                FireActionFinished();
        }

        /// <summary>
        /// EndInvoke rethrows any exception DoWork threw, and it is kept as the failure that makes
        /// the finish Error. Clearing the fields in finally makes any later call a no-op.
        /// </summary>
        protected virtual void EndInvoke()
        {
            if (m_invoker != null)
            {
                try
                {
                    m_invoker.EndInvoke(m_asyncResult);
                }
                catch (Exception exc)
                {
                    FailureException = exc;
                }
                finally
                {
                    m_invoker = null;
                    m_asyncResult = null;
                }
            }
        }

        /// <summary>
        /// Runs under SyncObject from Stop or Block and waits for DoWork to return before they
        /// report the finish.
        /// </summary>
        protected override void StopInternal()
        {
            EndInvoke();
        }


        public override void Dispose()
        {
            lock (SyncObject)
            {
                EndInvoke();
            }
        }

    }
}
