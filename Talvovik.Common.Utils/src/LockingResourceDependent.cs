using System;

namespace Talvovik.Common.Utils
{
    /// <summary>
    /// State changed event args.
    /// </summary>
    public class DependentResourcesStateEventArgs : EventArgs
    {
        public bool Success { get; set; }

        public DependentResourcesStateEventArgs(bool success)
        {
            this.Success = success;
        }
    }

    /// <summary>
    /// The locking resource is dependent on the status of depending resource. If the depending resources are free the locking resource
    /// can be locked. In case one of the depending resources is locked, the lock requests are delayed until all the depending resources
    /// are free.
    /// </summary>
    public class LockingResourceDepndent : LockingResource
    {
        /// <summary>
        /// Not copied, so the array passed in stays shared with the caller.
        /// </summary>
        private readonly LockingResourceNotifier[] m_dependingResources;

        /// <summary>
        /// Event type is DependentResourcesStateEventArgs event arg type.
        /// </summary>
        public event EventHandler<DependentResourcesStateEventArgs> OnDependentResourcesStateChange;

        public LockingResourceDepndent(params LockingResourceNotifier[] dependingResources)
        {
            this.m_dependingResources = dependingResources;
            foreach(LockingResourceNotifier resource in m_dependingResources)
            {
                // Subscribed for the life of this object and never removed, so the depending
                // resources keep this instance alive.
                resource.OnFailureNotification += ResourceOnFailureNotification;
            }
        }

        /// <summary>
        /// Attempts locking. For the resource to be locked by request it is required that the request already acquired lock to depending resources.
        /// </summary>
        /// <param name="caller"></param>
        /// <returns></returns>
        public override bool TryLock(object caller)
        {
            bool rc = true;
            lock (this)
            {
                // The lock is taken only when every depending resource is already held by someone;
                // this checks that they are locked, not who holds them. A caller that holds the
                // lock already keeps it.
                bool alreadyHeld = m_owner == caller;
                rc = base.TryLock(caller);
                if (rc)
                {
                    //Check if we can lock the other resources.
                    for(int i = 0; i < m_dependingResources.Length; i++)
                    {
                        if(!m_dependingResources[i].isLocked())
                        {
                            //We have to wait for the other resorce to free.
                            if (!alreadyHeld)
                                Release(caller);
                            foreach(LockingResourceNotifier notifier in m_dependingResources)
                            {
                                // Subscribed once however often the call is refused, so a lock
                                // raises the success event once.
                                notifier.OnLockAcquired -= resource_OnLockAcquired;
                                notifier.OnLockAcquired += resource_OnLockAcquired;
                            }
                            // Returning false does not mean a final failure:
                            // OnDependentResourcesStateChange reports the result later, with true
                            // once a depending resource is locked.
                            rc = false;
                            return rc;
                        }
                        
                    }
                }
            }
            return rc;
        }
        /// <summary>
        /// Also notifyies the depending resources.
        /// </summary>
        public override void NotifyFailure()
        {
            FireGlobalFailure();
        }



        private void ResourceOnFailureNotification(object sender, EventArgs e)
        {
            FireGlobalFailure();
        }

        /// <summary>
        /// Any failure reported by one depending resource is passed on to all of them and reported
        /// as an unsuccessful state change.
        /// </summary>
        private void FireGlobalFailure()
        {
            //Notify all resources of acquirment failure.
            foreach (LockingResourceNotifier resource in m_dependingResources)
            {
                resource.FireFailure();
            }
            FireOnDependentResourcesStateChange(false);
        }

        private void resource_OnLockAcquired(object sender, EventArgs e)
        {
            // Detaches from all resources, so only the first lock on any of them signals success.
            lock (this)
            {
                foreach (LockingResourceNotifier resource in m_dependingResources)
                {
                    resource.OnLockAcquired -= resource_OnLockAcquired;
                }
            }
            FireOnDependentResourcesStateChange(true);
        }

        private void FireOnDependentResourcesStateChange(bool success)
        {
            if (OnDependentResourcesStateChange != null)
            {
                OnDependentResourcesStateChange(this, new DependentResourcesStateEventArgs(success));
            }
        }
    }
}
