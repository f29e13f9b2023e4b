namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Basic managment locking resource. Allows only one locker at time.
    /// </summary>
    public class LockingResource : ILockingResource
    {
        /// <summary>
        /// Null means free. The owner is compared by reference, so a lock can be taken again by the
        /// object that already holds it.
        /// </summary>
        protected object m_owner = null;
        /// <summary>
        /// Tries the lock the resource.
        /// </summary>
        /// <param name="caller">Locker request</param>
        /// <returns>True in case of success, false otherwise</returns>
        public virtual bool TryLock(object caller)
        {
            bool rc = false;
            lock (this)
            {
                // Locking again as the current owner succeeds; there is no count, so one Release
                // frees it.
                if ((m_owner == null) || (m_owner == caller))
                {
                    m_owner = caller;
                    rc = true;
                }
                else
                {
                    // Called while the monitor is held; overrides must not block on other
                    // resources.
                    rc = HandleAdditionalLock();
                }
            }
            return rc;
        }

        /// <summary>
        /// Hanles additional lock. Returns true if the locker can lock additionally, false otherwise.
        /// </summary>
        /// <returns></returns>
        protected virtual bool HandleAdditionalLock()
        {
            return false;
        }

        /// <summary>
        /// Triggers a behaviour in case the locker failed lock.
        /// </summary>
        public virtual void NotifyFailure()
        {
            //Empty impl.
        }

        /// <summary>
        /// Releases the lock
        /// </summary>
        /// <param name="caller"></param>
        public virtual void Release(object caller)
        {
            lock (this)
            {
                // A Release from an object that is not the owner does nothing.
                if (m_owner == caller)
                    m_owner = null;
            }
        }
    }
}
