/*
 * Executes a group of child actions together and finishes only once every child has raised
 * ActionFinished. Each Execute retries the children that have not yet started, drops those that
 * started or completed, and combines their results into one state. Stop stops every child and
 * detaches from it.
 */
using System;
using System.Collections.Generic;

namespace Talvovik.Common.Utils
{
    public class ActionCompositeAsync : ActionBase
    {
        protected IAction[] m_actions;
        List<IAction> m_actionsToRun;
        int m_finishedCount;
        /// <summary>
        /// True until the first Execute, which runs the start handlers once.
        /// </summary>
        bool m_firstRun;

        public ActionCompositeAsync(params IAction[] actions)
        {
            m_actions = actions;
            m_actionsToRun = new List<IAction>(actions);
            m_finishedCount = 0;
            m_firstRun = true;
            foreach (var action in actions)
            {
                action.ActionFinished += new ActionEventHandler(OnActionFinished);
            }
        }

        /// <summary>
        /// Blocked outranks Started, which outranks Completed. For example, children returning
        /// Completed, Blocked and Started give Blocked, and only the blocked child stays in
        /// m_actionsToRun for the next Execute. With nothing left to run the state is Completed,
        /// and a child returning any other state throws.
        /// </summary>
        protected override void DoExecute()
        {
            if (m_firstRun)
            {
                FireOnBeforeActionStart();
                m_firstRun = false;
            }
            var actionState = ActionState.Completed;
            int index = 0;
            while (index<m_actionsToRun.Count)
            {
                var state = m_actionsToRun[index].Execute();
                switch (state)
                {
                    case ActionState.Blocked:
                        actionState = state;
                        index++;
                        break;
                    case ActionState.Started:
                        if (actionState != ActionState.Blocked)
                            actionState = state;
                        m_actionsToRun.RemoveAt(index);
                        break;
                    case ActionState.Completed:
                        if (actionState != ActionState.Started && actionState != ActionState.Blocked)
                            actionState = ActionState.Completed;
                        m_actionsToRun.RemoveAt(index);
                        break;
                    default:
                        throw new Exception("Unsupported ActionState " + state.ToString());
                }
            }
            State = actionState;
        }

        /// <summary>
        /// Counts finishes against m_actions.Length, not m_actionsToRun. Each child is unsubscribed
        /// so its finish is counted once, and the composite's own finish is raised outside the
        /// lock.
        /// </summary>
        protected virtual void OnActionFinished(IAction action)
        {
            bool finished = false;
            lock (SyncObject)
            {
                m_finishedCount++;
                action.ActionFinished -= OnActionFinished;
                finished = (m_finishedCount == m_actions.Length);
            }
            if (finished)
                FireActionFinished();
        }

        /// <summary>
        /// Children are detached before being stopped so their finish events are not counted.
        /// Nulling the arrays makes a second call do nothing.
        /// </summary>
        protected override void StopInternal()
        {
            if (m_actions != null)
            {
                m_actionsToRun.Clear();
                foreach (var action in m_actions)
                {
                    action.ActionFinished -= OnActionFinished;
                    action.Stop();
                }
                m_actionsToRun = null;
                m_actions = null;
            }
        }

        public override void Dispose()
        {
            lock (SyncObject)
            {
                StopInternal();
            }
        }
    }
}
