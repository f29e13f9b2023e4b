/*
 * Runs the subclass's Invoker delegate asynchronously and finishes when it returns. The completion
 * callback ends the invocation, keeping any exception the delegate threw as the failure, then
 * reports the finish. StopInternal sets Invoker to null once the invocation has ended.
 */
using System;
using System.Threading;

namespace Talvovik.Common.Utils
{
    public abstract class ActionWithInvoker : ActionBase
    {
        IAsyncResult m_asyncResult;
        protected abstract ThreadStart Invoker { get; set; }

        protected override void DoExecute()
        {
            FireOnBeforeActionStart();
            m_asyncResult = BeginInvokeInternal();

            State = ActionState.Started;
        }

        virtual protected IAsyncResult BeginInvokeInternal()
        {
            return Invoker.BeginInvoke(InvokedActionFinished, null);
        }

        protected override void StopInternal()
        {
            try
            {
                if (Invoker != null && m_asyncResult != null)
                    Invoker.EndInvoke(m_asyncResult);
            }
            catch (Exception exc)
            {
                FailureException = exc;
            }
            finally
            {
                Invoker = null;
            }
        }

        public override void Dispose()
        {
            StopInternal();
        }

        private void InvokedActionFinished(IAsyncResult ar)
        {
            StopInternal();
            FireActionFinished();
        }
    }
}
