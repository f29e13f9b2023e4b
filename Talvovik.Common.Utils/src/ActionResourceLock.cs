/*
 * Runs the subclass's ExecuteInternal only while holding a lock on a shared ILockingResource. If
 * TryLock fails, the action reports Blocked and nothing runs. The lock is released whenever the
 * action finishes, and also when starting throws.
 */
using System;

namespace Talvovik.Common.Utils
{
    public abstract class ActionResourceLock : ActionBase
    {
        ILockingResource m_resource;

        public ActionResourceLock(ILockingResource resource)
        {
            m_resource = resource;
        }

        protected override void DoExecute()
        {
            if (m_resource.TryLock(this))
            {
                try
                {
                    FireOnBeforeActionStart();
                    ExecuteInternal();
                }
                catch (Exception exc)
                {
                    // If releasing also fails, the exception thrown wraps the start exception.
                    // Otherwise the start exception itself is rethrown.
                    try
                    {
                        m_resource.Release(this);
                    }
                    catch (Exception )
                    {
                        throw new Exception("Failed to release resource", exc);
                    }
                    
                    throw;
                }
            }
            else
                State = ActionState.Blocked;
        }


        protected override void FireActionFinished(ActionState state)
        {
            m_resource.Release(this);
            base.FireActionFinished(state);
        }

        abstract protected ActionState ExecuteInternal();
    }
}
