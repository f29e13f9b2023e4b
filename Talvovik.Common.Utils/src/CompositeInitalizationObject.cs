/*
 * Groups initialization objects into one task. Init runs each registered child's Init in
 * registration order and stops at the first child whose state is neither Ok nor Skipped. Terminate
 * calls Terminate on the children in the same order. While a child is registered, its terminated,
 * failed, finished, skipped and blocking-request events pass through this object's base
 * On-handlers, which log, record state and re-raise them with the child still as sender. Relaying
 * a child's finish therefore also sets this object's state and clears its started flag while the
 * run is still going.
 */
using System;
using System.Collections.Generic;

namespace Talvovik.Common.Utils
{
    public class CompositeInitalizationObject : InitializationObjectBase, ICompositeInitializationObject
    {
		private List<IInitializationObject> m_initializationObjects;

		public CompositeInitalizationObject(ISystemComponent parent, ILog log, IInitializationIdentityObject identityObject) : base(parent, log, identityObject)
		{
			m_initializationObjects = new List<IInitializationObject>();
		}

		#region InitializationObjectBase Members

		protected override void TerminateInternal()
		{
			foreach (IInitializationObject initializationObject in m_initializationObjects)
			{
				initializationObject.Terminate();
			}
		}

		/// <summary>
		/// The loop leaves the last child's state in this object's field for the base Init to
		/// judge. An Error child also passes its error up. Its TaskFailed was already relayed with
		/// the child as sender, so listeners then see a second TaskFailed, this time for this
		/// object.
		/// </summary>
		protected override void InitInternal()
		{
            foreach (IInitializationObject initializationObject in m_initializationObjects)
            {
                initializationObject.Init();
                // With no children the state stays None, which the base Init treats as success. If
                // the last child ends Skipped, this object raises no finished event.
                m_taskLastState = initializationObject.TaskLastState;
                if (initializationObject.TaskLastState != TaskState.Ok && initializationObject.TaskLastState != TaskState.Skipped)
                {
					if (initializationObject.TaskLastState != TaskState.Error) return;
                    
                    //else - task failed
                    Error = initializationObject.Error;
                    return;
                }
                //else OK, then check next initializationObject
            }
		}

		#endregion

		#region ICompositeInitializationObject Members

		/// <summary>
		/// Duplicates are found with List.Contains, so registering the same reference twice throws.
		/// Objects earlier in the same call stay registered and subscribed.
		/// </summary>
		public void RegisterInitializationObjects(params IInitializationObject[] initializationObjects)
		{
            foreach (IInitializationObject initializationObject in initializationObjects)
            {
                if (m_initializationObjects.Contains(initializationObject)) throw new Exception(string.Format("InitializationObject: {0} already exists",initializationObject.ID));
                m_initializationObjects.Add(initializationObject);
                StartListenInitializationObject(initializationObject);
            }
        }

        private void StartListenInitializationObject(IInitializationObject initializationObject)
        {
            initializationObject.TaskTerminated += new ProgressibleTaskEventHandler<ProgressTaskEventArgs>(initializationObject_TaskTerminated);
            initializationObject.TaskFailed += new ProgressibleTaskEventHandler<FailedTaskEventArgs>(initializationObject_TaskFailed);
            initializationObject.TaskFinished += new ProgressibleTaskEventHandler<ProgressTaskEventArgs>(initializationObject_TaskFinished);
            initializationObject.TaskSkipped += new ProgressibleTaskEventHandler<EventArgs>(initializationObject_TaskSkipped);
            initializationObject.TaskBlockingRequest += new ProgressibleTaskEventHandler<ProgressTaskBlockingEventArgs>(initializationObject_TaskBlockingRequest);
        }

        private void initializationObject_TaskBlockingRequest(object sender, ProgressTaskBlockingEventArgs args)
        {
            OnTaskBlockingRequest(sender, args);
        }

        private void initializationObject_TaskSkipped(object sender, EventArgs args)
        {
            OnTaskSkipped(sender, args);
        }

        private void initializationObject_TaskFinished(object sender, ProgressTaskEventArgs args)
        {
            OnTaskFinished(sender, args);
        }

        /// <summary>
        /// The base handler writes Error state and the error onto the child, which is where the
        /// Init loop reads them from.
        /// </summary>
        private void initializationObject_TaskFailed(object sender, FailedTaskEventArgs args)
        {
            OnTaskFailed(sender, args);
        }

        private void initializationObject_TaskTerminated(object sender, ProgressTaskEventArgs args)
        {
            OnTaskTerminated(sender, args);
        }




        /// <summary>
        /// An object that was never registered is tolerated: Remove returns false, and removing
        /// absent handlers changes nothing. Delegates made from the same method on the same
        /// instance compare equal, so these removals match the earlier subscriptions.
        /// </summary>
        public void UnregisterInitializationObjects(params IInitializationObject[] initializationObjects)
		{
            foreach (IInitializationObject initializationObject in initializationObjects)
            {
                m_initializationObjects.Remove(initializationObject);
                StopListenInitializationObject(initializationObject);
            }
		}

		private void StopListenInitializationObject(IInitializationObject initializationObject)
		{
			initializationObject.TaskTerminated -= new ProgressibleTaskEventHandler<ProgressTaskEventArgs>(initializationObject_TaskTerminated);
			initializationObject.TaskFailed -= new ProgressibleTaskEventHandler<FailedTaskEventArgs>(initializationObject_TaskFailed);
			initializationObject.TaskFinished -= new ProgressibleTaskEventHandler<ProgressTaskEventArgs>(initializationObject_TaskFinished);
            initializationObject.TaskSkipped -= new ProgressibleTaskEventHandler<EventArgs>(initializationObject_TaskSkipped);
            initializationObject.TaskBlockingRequest -= new ProgressibleTaskEventHandler<ProgressTaskBlockingEventArgs>(initializationObject_TaskBlockingRequest);
        }


		#endregion
	}
}
