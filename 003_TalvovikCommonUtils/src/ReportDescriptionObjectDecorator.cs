using System;
using Talvovik.Common.Utils;

namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Wraps an initialization object to add a report column name, display value and GUI flag;
    /// state and lifecycle calls go to the wrapped object.
    /// </summary>
    public class ReportDescriptionObjectDecorator : IInitializationObject, IProgressibleTask, IInitializableObject, IDisposable
    {
        private readonly string m_reportColumnName;
        private readonly IInitializationObject m_decorated;
        private bool m_showInGUI;
        private string m_value;

        /// <summary>
        /// These events are declared but never raised or forwarded here, so subscribers on the
        /// decorator get no events; subscribe on the wrapped object instead.
        /// </summary>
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

        public ReportDescriptionObjectDecorator(string reportColumnName, IInitializationObject decorated, string value, bool showInGui)
        {
            m_reportColumnName = reportColumnName;
            m_decorated = decorated;
            m_showInGUI = showInGui;
            m_value = value;
        }

        public string ReportColumnName { get { return m_reportColumnName; } }

        //Forwarding functionality to decorated
        #region Forwarding functionality to decorated
        public TaskState TaskLastState { get { return m_decorated.TaskLastState; } set { m_decorated.TaskLastState = value; } }
        public TaskState AdditionalTaskLastState { get { return m_decorated.AdditionalTaskLastState; } }



        public IError Error { get { return m_decorated.Error; } set { m_decorated.Error = value; } }
        /// <summary>
        /// Disposing the decorator also disposes the wrapped object, so the decorator owns it.
        /// </summary>
        public void Dispose() { m_decorated.Dispose(); }
        public void Init() { m_decorated.Init(); }
        public void Terminate() { m_decorated.Terminate(); }
        public void Restart() { m_decorated.Restart(); }

        public ISystemComponent Parent { get { return m_decorated.Parent; } }

        public string Description
        {
            get { return m_decorated.Description; }
            set { m_decorated.Description = value; }
        }

        public string[] DependsOn { get { return m_decorated.DependsOn; } }
        public IInitializationIdentityObject IdentityObject { get { return m_decorated.IdentityObject; } }
        public bool InitializationStarted { get { return m_decorated.InitializationStarted; } }
        public string GroupID { get { return m_decorated.GroupID; } }
        public string ID { get { return m_decorated.ID; } }
        #endregion
        public bool ShowInGUI { get { return m_showInGUI; } }
        public string Value { get { return m_value; } }

        public void Cancel() {m_decorated.Cancel();}

        public bool Accept() {return m_decorated.Accept();}

    }
}
