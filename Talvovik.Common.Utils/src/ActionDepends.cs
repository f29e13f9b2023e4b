/*
 * Waits for a set of other actions to finish, then runs its own step through OnAllActionsFinished,
 * which by default just finishes. If any awaited action failed, that step is skipped, and the
 * action finishes as Error once the last awaited action reports.
 */
using System;

namespace Talvovik.Common.Utils
{
    public class ActionDepends : ActionBase
    {
        int m_actionsFinished;
        readonly int m_actionsNum;
        IAction[] m_actions;

        public ActionDepends(params IAction[] actions)
        {
            m_actionsFinished = 0;
            m_actionsNum = actions.Length;
            m_actions = actions;
            foreach (var action in actions)
            {
                action.ActionFinished += OnActionFinished;
            }  
        }

        /// <summary>
        /// Unsubscribing first means each awaited action is counted at most once. With m_actionsNum
        /// of 2, the first finish only raises the counter to 1, and the second triggers the final
        /// step.
        /// </summary>
        private void OnActionFinished(IAction action)
        {
            action.ActionFinished -= OnActionFinished;
            bool allActionsFinished = false;
            lock (SyncObject)
            {
                m_actionsFinished++;
                // A failure records the error but keeps waiting until all actions finish; this action
                // then finishes as an Error.
                allActionsFinished = m_actionsFinished == m_actionsNum;
                if (action.FailureException != null)
                {
                    FailureException = new Exception("Dependent action failed.", action.FailureException);
                }
            }
            if (allActionsFinished)
            {
                if (FailureException == null)
                {
                    FireOnBeforeActionStart();
                    OnAllActionsFinished();
                }
                else
                    FireActionFinished();
            }
        }

        virtual protected void OnAllActionsFinished()
        {
            FireActionFinished();
        }


        /// <summary>
        /// Does not start the awaited actions. It reports Completed, and finishes at once, only if
        /// all of them have already finished; otherwise it reports Started.
        /// </summary>
        protected override void DoExecute()
        {
            lock (SyncObject)
            {
                State = (m_actionsFinished == m_actionsNum) ? ActionState.Completed : ActionState.Started;
            }
            if (Finished)
                FireActionFinished();
        }

        /// <summary>
        /// Only detaches from the awaited actions; it does not stop them.
        /// </summary>
        protected override void StopInternal()
        {
            if (m_actions != null)
            {
                foreach(var action in m_actions)
                {
                    action.ActionFinished -= OnActionFinished;
                }
                m_actions = null;
            }
        }

        public override void Dispose()
        {
            StopInternal();
        }
    }
}
