/*
 * Base for a single initialization task. Init raises TaskStarted, clears state and error, runs the
 * derived InitInternal, then raises TaskFinished, TaskFailed or nothing, depending on the state
 * InitInternal left; an exception in that step becomes an Error and is reported as a failure. Each
 * On-handler logs when a log was given, records a state and raises its event. The handlers also
 * serve events from other senders, such as relayed children or records made by ReportTaskFinished;
 * for these, the recorded state uses the sender's additional state, and failure state and errors
 * are written onto the sender.
 */
using System;

namespace Talvovik.Common.Utils
{
    public abstract class InitializationObjectBase : IInitializationObject
    {
        #region IInitializationObject Members
        private IError m_error;
        protected ILog m_log;
        protected ISystemComponent m_Parent;
        /// <summary>
        /// InitInternal sets this to Skipped or Error to steer Init. Otherwise the On-handlers
        /// overwrite it with Ok, Canceled, Terminated or Skipped.
        /// </summary>
        protected TaskState m_taskLastState;
        /// <summary>
        /// Combined with the main state whenever a handler records one. Init resets it to None
        /// before each run, so a value set before Init does not carry into the run.
        /// </summary>
        protected TaskState m_additionalTaskState;
        protected IInitializationIdentityObject m_identityObject;

        protected InitializationObjectBase(ISystemComponent parent, ILog log,
                                           IInitializationIdentityObject identityObject)
        {
            m_identityObject = identityObject;
            m_Parent = parent;
            m_log = log;
        }

        public ISystemComponent Parent { get { return m_Parent; } }
        /// <summary>
        /// True from TaskStarted until a finished or failed handler runs. A run that ends Skipped
        /// raises neither, so the flag stays true.
        /// </summary>
        public bool InitializationStarted { get; protected set; }
        public string GroupID { get { return m_identityObject.GroupIDString; } }
        public string ID { get { return m_identityObject.IDString; } }

        public string Description
        {
            get
            {
                return m_description;
            }
            set
            {
                m_description = value;
            }
        }

        /// <summary>
        /// Empty by default so DependsOn has an array to return; derived constructors may replace
        /// it.
        /// </summary>
        protected string[] m_dependsOn = new string[] { };
        public string[] DependsOn
        {
            get { return m_dependsOn; }
        }

        protected string m_description = "";

        public IInitializationIdentityObject IdentityObject
        {
            get { return m_identityObject; }
        }

        public IError Error
        {
            get { return m_error; }
            set { m_error = value; }
        }

        protected abstract void TerminateInternal();
        protected abstract void InitInternal();

        /// <summary>
        /// Only runs the CancelInternal hook and reports. The state becomes Canceled, combined with
        /// this object's additional state.
        /// </summary>
        public void Cancel()
        {
            CancelInternal();

            OnTaskCanceled(this, new ProgressTaskEventArgs(ID + " was canceled by user"));
        }

        public virtual bool Accept()
        {
            return true;
        }

        public virtual void Init()
        {
            OnTaskStarted(this, new ProgressTaskEventArgs(m_description));
            try
            {
                // Resetting first means a Skipped, Error or additional state left by an earlier
                // run cannot decide this run's outcome.
                m_taskLastState = TaskState.None;
                m_additionalTaskState = TaskState.None;
                Error = null;
                InitInternal();

                // Skipped set by InitInternal ends the run with no further event from here.
                if (m_taskLastState == TaskState.Skipped) return;
                // Any state other than Error counts as success, including None when InitInternal
                // sets nothing.
                if (m_taskLastState != TaskState.Error)
                {
                    OnTaskFinished(this, new ProgressTaskEventArgs(m_description));
                }
                else
                {
                    // Error holds whatever InitInternal stored, which can be null.
                    OnTaskFailed(this, new FailedTaskEventArgs(Error));
                }
            }
            catch(Exception e)
            {
                IError error = new Error(e, ID + " Failed.\n" + e.Message, ErrorState.Initialization);
                OnTaskFailed(this,new FailedTaskEventArgs(error));
            }
        }

        /// <summary>
        /// There is no try here, so an exception from TerminateInternal reaches the caller and
        /// TaskTerminated is not raised.
        /// </summary>
        public virtual void Terminate()
        {
            TerminateInternal();
            OnTaskTerminated(this, new ProgressTaskEventArgs("Task Terminated"));
        }

        protected virtual void CancelInternal()
        {
        }

        public virtual void Restart()
        {
            Terminate();
            Init();
        }


        #endregion

        #region IProgressibleTask Members
        public event ProgressibleTaskEventHandler<ProgressTaskEventArgs> TaskStarted;
        public event ProgressibleTaskEventHandler<ProgressTaskEventArgs> TaskFinished;
        public event ProgressibleTaskEventHandler<ProgressTaskEventArgs> TaskCanceled;
        public event ProgressibleTaskEventHandler<ProgressTaskEventArgs> TaskTerminated;
        public event ProgressibleTaskEventHandler<FailedTaskEventArgs> TaskFailed;
        public event ProgressibleTaskEventHandler<ProgressTaskEventArgs> TaskInProgress;
        public event ProgressibleTaskEventHandler<EventArgs> TaskSkipped;
        public event ProgressibleTaskEventHandler<ProgressTaskEventArgs> TaskInfo;
        public event ProgressibleTaskEventHandler<ProgressTaskBlockingEventArgs> TaskBlockingRequest;
        public event ProgressibleTaskEventHandler<ProgressTaskBlockingEventArgs> BeforeTaskBlockingRequest;
        public event ProgressibleTaskEventHandler<ProgressTaskBlockingEventArgs> AfterTaskBlockingRequest;

        public virtual TaskState TaskLastState
        {
            get { return m_taskLastState; }
            set { m_taskLastState = value; }
        }

        public virtual TaskState AdditionalTaskLastState
        {
            get { return m_additionalTaskState; }
        }

        private void OnTaskCanceled(object sender, ProgressTaskEventArgs args)
        {
            if (m_log != null)
            {
                var iObject = (IInitializationObject) sender;
                m_log.Log(Logger.Severity.Debug, iObject.ID, "Task Canceled: ", iObject.Description);
            }
            m_taskLastState = GetTaskStateBeforeFireEvent(sender, TaskState.Canceled);
            if (TaskCanceled != null) TaskCanceled(sender, args);
        }

        /// <summary>
        /// Returns an ORed TaskState between the passed state and the tasks additional state (if exists)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="taskState"></param>
        /// <returns></returns>
        private TaskState GetTaskStateBeforeFireEvent(object sender, TaskState taskState)
        {
            // Example: with this object's additional state None, a Canceled report yields plain
            // Canceled. When the sender is another object, such as a relayed child or a
            // ReportTaskFinished record, that object's additional state replaces this one's in the
            // result. The result is still stored in this object's field.
            var stateAfterEvent = m_additionalTaskState == TaskState.None ? taskState : taskState | m_additionalTaskState;
            //if this is not the same object, then do not use the additional task state of the current object.
            if (sender != this)
            {
                var iObject = (IInitializationObject) sender;
                stateAfterEvent = iObject.AdditionalTaskLastState == TaskState.None ? taskState : taskState | iObject.AdditionalTaskLastState;
            }
            return stateAfterEvent;
        }

        protected void OnTaskTerminated(object sender, ProgressTaskEventArgs args)
        {
            if (m_log != null)
            {
                var iObject = (IInitializationObject) sender;
                m_log.Log(Logger.Severity.Debug, iObject.ID, "Task Terminated: ", iObject.Description);
            }
            m_taskLastState = GetTaskStateBeforeFireEvent(sender, TaskState.Terminated);
            if (TaskTerminated != null) TaskTerminated(sender, args);
        }

        protected virtual void OnTaskStarted(object sender, ProgressTaskEventArgs args)
        {
            InitializationStarted = true;
            if (m_log != null)
            {
                var iObject = (IInitializationObject) sender;
                m_log.Log(Logger.Severity.Debug, iObject.ID, "Task Started: ", iObject.Description);
            }
            if (TaskStarted != null) TaskStarted(sender, args);
        }

        protected virtual void OnTaskFinished(object sender, ProgressTaskEventArgs args)
        {
            // Cleared even when the sender is another object, so for a composite it is cleared
            // after each child finishes.
            InitializationStarted = false;
            var iObject = (IInitializationObject) sender;
            if (m_log != null)
            {
                m_log.Log(Logger.Severity.Debug, iObject.ID, "Task completed:", args.Description);
            }
            // Stored in this object's field whatever the sender is. A reported piece of work
            // therefore sets this object's state to Ok plus that record's additional state.
            m_taskLastState = GetTaskStateBeforeFireEvent(sender, TaskState.Ok);
            // Clears the sender's error, which is this object's error only when the sender is this
            // object.
            iObject.Error = null;
            if (TaskFinished != null) TaskFinished(sender, args);
        }

        /// <summary>
        /// Unlike the other state-recording handlers, this one leaves this object's own state alone
        /// unless the sender is this object. The Error state and the error go onto the sender.
        /// </summary>
        protected virtual void OnTaskFailed(object sender, FailedTaskEventArgs args)
        {
            InitializationStarted = false;
            var iObject = (IInitializationObject) sender;

            iObject.TaskLastState = TaskState.Error;
            iObject.Error = args.Error;

            if (m_log != null)
            {
                // Only an error that holds an exception has one to log.
                if (args.Error != null && args.Error.ErrorException != null)
                    m_log.Log(args.Error.ErrorException);
                m_log.Log(Logger.Severity.Debug, iObject.ID, "Failed to complete:", iObject.ID);
            }

            if (TaskFailed != null) TaskFailed(sender, args);
        }

        protected virtual void OnTaskInProgress(object sender, ProgressTaskEventArgs args)
        {
            if (TaskInProgress != null) TaskInProgress(sender, args);
        }

        protected virtual void OnTaskSkipped(object sender, EventArgs args)
        {
            if (m_log != null)
            {
                var iObject = (IInitializationObject) sender;
                m_log.Log(Logger.Severity.Debug, "Task skipped:", iObject.ID);
            }
            m_taskLastState = GetTaskStateBeforeFireEvent(sender, TaskState.Skipped);
            if (TaskSkipped != null) TaskSkipped(sender, args);
        }

        /// <summary>
        /// Logs at Info and raises; the state is left unchanged.
        /// </summary>
        protected virtual void OnTaskInfo(object sender, ProgressTaskEventArgs args)
        {
            if (m_log != null)
            {
                m_log.Log(Logger.Severity.Info, args.Description);
            }
            if (TaskInfo != null) TaskInfo(sender, args);
        }

        /// <summary>
        /// This handler and the before and after variants below log the blocking message at Info
        /// and re-raise without touching the state.
        /// </summary>
        protected virtual void OnTaskBlockingRequest(object sender, ProgressTaskBlockingEventArgs args)
        {
            if (m_log != null)
            {
                m_log.Log(Logger.Severity.Info, args.BlockingMessage);
            }
            if (TaskBlockingRequest != null) TaskBlockingRequest(sender, args);
        }

        protected virtual void OnBeforeTaskBlockingRequest(object sender, ProgressTaskBlockingEventArgs args)
        {
            if (m_log != null)
            {
                m_log.Log(Logger.Severity.Info, args.BlockingMessage);
            }
            if (BeforeTaskBlockingRequest != null) BeforeTaskBlockingRequest(sender, args);
        }

        protected virtual void OnAfterTaskBlockingRequest(object sender, ProgressTaskBlockingEventArgs args)
        {
            if (m_log != null)
            {
                m_log.Log(Logger.Severity.Info, args.BlockingMessage);
            }
            if (AfterTaskBlockingRequest != null) AfterTaskBlockingRequest(sender, args);
        }

        #endregion

        #region IDisposable Members

        public virtual void Dispose()
        {
        }

        #endregion

        protected void ReportTaskFinished(int groups, int id, string groupString, string idString, string description, IError error)
        {
            ReportTaskFinished(groups, id, groupString, idString, description, error, TaskState.None);
        }

        /// <summary>
        /// Reports a piece of work as a separate sender: a record with the given identity,
        /// description and additional state, in state Error when an error is given and Ok
        /// otherwise. With error null, this object raises TaskFinished with the record as sender,
        /// and its own state becomes Ok combined with the given additional state. With an error,
        /// TaskFailed is raised, the error and Error state go onto the record, and this object's
        /// state is unchanged.
        /// </summary>
        protected void ReportTaskFinished(int groups, int id, string groupString, string idString, string description, IError error, TaskState additionalTaskState)
        {
            TaskState taskState = TaskState.Ok;
            if (error != null) taskState = TaskState.Error;
            IInitializationObject initializationObject = new InitializationDescriptionObject(groups, id, groupString, idString, description, new string[0], taskState, additionalTaskState);

            initializationObject.Error = error;

            if (error != null)
            {
                OnTaskFailed(initializationObject, new FailedTaskEventArgs(error));
            }
            else
            {
                OnTaskFinished(initializationObject, new ProgressTaskEventArgs(description));
            }
        }

    }
}
