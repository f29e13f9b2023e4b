using System.Collections.Generic;

namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Locking resource which allows a defined resource limited number of simultaneous lockings.
    /// </summary>
    public class LockingResourceCounter : ILockingResource
    {
        /// <summary>
        /// Locking count is limited to the value.
        /// </summary>
        private int m_maxSimultaneousLocks;

        /// <summary>
        /// Keep track of lockers.
        /// </summary>
        private Dictionary<object, bool> m_lockersDict;

        /// <summary>
        /// The limit counts distinct callers, not lock calls. A limit of zero or less turns every
        /// new caller away.
        /// </summary>
        public LockingResourceCounter(int maxSimultaneousLocks)
        {
            this.m_maxSimultaneousLocks = maxSimultaneousLocks;
            m_lockersDict = new Dictionary<object, bool>(System.Math.Max(m_maxSimultaneousLocks, 0));
        }

        /// <summary>
        /// Tries to lock.
        /// </summary>
        /// <param name="caller"></param>
        /// <returns>
        /// if already locked by caller returns true;
        /// if not locked by caller and total locks are lower then the limited locks value returns true;
        /// else return false
        /// </returns>
        public bool TryLock(object caller)
        {
            bool rc = true;
            lock(this)
            {
                bool isLockerExist;
                // A caller already present succeeds again without taking another slot; each caller
                // holds at most one slot.
                if(!m_lockersDict.TryGetValue(caller, out isLockerExist))
                {
                    // Example: with a limit of 2 and callers A and B holding slots, C is refused
                    // until A or B releases.
                    if(m_lockersDict.Count >= m_maxSimultaneousLocks)
                    {
                        rc = false;
                        return rc;
                    }
                    else
                    {
                        m_lockersDict[caller] = true;
                    }
                }
            }
            return rc;
        }

        /// <summary>
        /// Cleans the lock of caller.
        /// </summary>
        /// <param name="caller"></param>
        public void Release(object caller)
        {
            lock (this)
            {
                bool isLockerExist;
                // Releasing a caller that holds no slot does nothing.
                if (m_lockersDict.TryGetValue(caller, out isLockerExist))
                {
                    m_lockersDict.Remove(caller);
                }
            }
        }
    }
}
