using System;

namespace Talvovik.Common.Utils
{
    /// <summary>
    /// A locking resource which allows to notify when lock is acquired/failed.
    /// </summary>
    public class LockingResourceNotifier : LockingResource
    {
        /// <summary>
        /// Lock event. Bubbles up when the locking resource is locked by locker.
        /// </summary>
        public event EventHandler OnLockAcquired;

        /// <summary>
        /// Failure event. Fired when the resource calls for lock failure.
        /// </summary>
        public event EventHandler OnFailure;

        /// <summary>
        /// Failure notification event. Fired when locker acquires its first lock while this member is already acquired.
        /// </summary>
        public event EventHandler OnFailureNotification;

        /// <summary>
        /// Call for firing the lock event.
        /// </summary>
        protected void FireOnLockAcquired()
        {
            // A local copy keeps the check and the call on the same delegate if a handler
            // unsubscribes on another thread.
            EventHandler handler = OnLockAcquired;
            if (handler != null)
            {
                handler(this,EventArgs.Empty);
            }
        }

        /// <summary>
        /// Only a snapshot; the owner can change as soon as the monitor is released.
        /// </summary>
        public bool isLocked()
        {
            lock(this)
            {
                return m_owner != null;
            }
        }

        /// <summary>
        /// Tries to lock the resource.
        /// </summary>
        /// <param name="caller"></param>
        /// <returns></returns>
        public override bool TryLock(object caller)
        {
            bool locked = base.TryLock(caller);
            if (locked)
            {
                // Raised outside the monitor, so handlers can call back into this resource without
                // deadlocking on it.
                FireOnLockAcquired();
            }
            return locked;
        }

        /// <summary>
        /// Fired when failure is occured.
        /// </summary>
        public void FireFailure()
        {
            EventHandler handler = OnFailure;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Notifies the failure.
        /// </summary>
        public override void NotifyFailure()
        {
            EventHandler handler = OnFailureNotification;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
