using System;
using System.Collections.Generic;

namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Composite locking resource. For acquisition of the resource it is required that all the composite resources are acquired by locker.
    /// The order of acquisition is by the order that the resources are registered.
    /// </summary>
    public class LockResourceComposite : LockingResource
    {
        /// <summary>
        /// A private copy of the array made in the constructor, so later changes to the caller's
        /// array have no effect.
        /// </summary>
        private ILockingResource[] m_resources;

        /// <summary>
        /// The number of sub-resources taken by the last attempt. Release frees from index
        /// m_lockCount - 1 down to zero.
        /// </summary>
        private int m_lockCount;


        //Internal purpose exception lists that collects several Release failures, that may occur.
        public class ExceptionList : Exception
        {
            public readonly IEnumerable<Exception> InnerExceptionList;

            public ExceptionList(string message, IEnumerable<Exception> list)
                : base(message)
            {
                InnerExceptionList = list;
            }
        }

        /// <summary>
        /// Compsve locking resource construcotr
        /// </summary>
        /// <param name="resources">Resources array</param>
        public LockResourceComposite(params ILockingResource[] resources)
        {
            m_resources = new ILockingResource[resources.Length];
            // Copied so the order of locking cannot change after construction.
            resources.CopyTo(m_resources, 0);
        }

        /// <summary>
        /// Attempt locking order attempts to lock in compsite resource acquisition order. If an attempt will fail all the registered resources
        /// are released.
        /// </summary>
        /// <param name="caller">lock requester</param>
        /// <returns>success</returns>
        public override bool TryLock(object caller)
        {
            bool rc = true;
            lock(this)
            {
                // The base lock goes first, so a second caller is turned away before it touches
                // any sub-resource.
                rc = base.TryLock(caller);

                if(rc)
                {
                    // Reset on every call. A repeated lock by the owner locks every sub-resource
                    // again.
                    m_lockCount = 0;
                    while(m_lockCount < m_resources.Length)
                    {
                        if(!m_resources[m_lockCount].TryLock(caller))
                        {
                            // Example: with three resources where index 2 refuses, m_lockCount is
                            // 2, so indices 1 and 0 are released and the base lock is freed.
                            Release(caller);
                            rc = false;
                            return rc;
                        }
                        ++m_lockCount;
                    }
                }
            }
            return rc;
        }

        /// <summary>
        /// Release locked resources in reverse order of acquisition.
        /// </summary>
        /// <param name="caller">lock requester</param>
        public override void Release(object caller)
        {
            // With nothing taken, startFrom is -1 and only the base lock is freed.
            Release(caller, m_lockCount - 1); //m_lockCount, might contain the release failer indication, until locked.
        }


        /// <summary>
        /// Deal with exception release of locking resources.
        /// </summary>
        /// <param name="caller"></param>
        /// <param name="startFrom"></param>
        private void Release(object caller, int startFrom)
        {
            lock (this)
            {
                // The base lock is freed first, then the sub-resources in reverse order. Each
                // Release is tried even if an earlier one throws; all errors are thrown together
                // at the end.
                base.Release(caller);

                List<Exception> applicableExceptionsList = new List<Exception>();
                for (int i = startFrom; i >= 0; --i)
                {
                    try
                    {
                        m_resources[i].Release(caller);
                    }
                    catch (Exception ex)
                    {
                        applicableExceptionsList.Add(ex);
                    }
                }
                if (applicableExceptionsList.Count > 0)
                {
                    throw new ExceptionList("Exceptions during composite resource lock release", applicableExceptionsList);
                }
            }
        }
    }
}
