/*
 * Wraps another initialization object to attach report data: a column name, a value and a flag for
 * showing it in a GUI. Every other member is passed to the wrapped object. Event subscriptions go
 * straight onto the wrapped object, so handlers receive the sender it passes, not the decorator.
 * Disposing the decorator also disposes the wrapped object.
 */
using System;

namespace Talvovik.Common.Utils
{
    /// <summary>
    /// SystemComponentBase keeps only one object of a given type in its flat list, so a second
    /// decorator is left out there even if it wraps a different object.
    /// CompositeInitalizationObject compares references, so two decorators around one object both
    /// register.
    /// </summary>
    public class ReportDescriptionObjectDecorator : IInitializationObject, IProgressibleTask, IInitializableObject, IDisposable
    {
        private readonly string m_reportColumnName;
        /// <summary>
        /// Every forwarding member reads this field, so a null object given to the constructor
        /// makes each of them throw NullReferenceException.
        /// </summary>
        private readonly IInitializationObject m_decorated;
        private bool m_showInGUI;
        /// <summary>
        /// Value and ShowInGUI are fixed at construction; no member changes them.
        /// </summary>
        private string m_value;

        /// <summary>
        /// The events belong to the wrapped object: subscribing here subscribes there.
        /// </summary>
        public event ProgressibleTaskEventHandler<ProgressTaskEventArgs> TaskStarted { add { m_decorated.TaskStarted += value; } remove { m_decorated.TaskStarted -= value; } }
        public event ProgressibleTaskEventHandler<ProgressTaskEventArgs> TaskFinished { add { m_decorated.TaskFinished += value; } remove { m_decorated.TaskFinished -= value; } }
        public event ProgressibleTaskEventHandler<ProgressTaskEventArgs> TaskCanceled { add { m_decorated.TaskCanceled += value; } remove { m_decorated.TaskCanceled -= value; } }
        public event ProgressibleTaskEventHandler<ProgressTaskEventArgs> TaskTerminated { add { m_decorated.TaskTerminated += value; } remove { m_decorated.TaskTerminated -= value; } }
        public event ProgressibleTaskEventHandler<FailedTaskEventArgs> TaskFailed { add { m_decorated.TaskFailed += value; } remove { m_decorated.TaskFailed -= value; } }
        public event ProgressibleTaskEventHandler<ProgressTaskEventArgs> TaskInProgress { add { m_decorated.TaskInProgress += value; } remove { m_decorated.TaskInProgress -= value; } }
        public event ProgressibleTaskEventHandler<EventArgs> TaskSkipped { add { m_decorated.TaskSkipped += value; } remove { m_decorated.TaskSkipped -= value; } }
        public event ProgressibleTaskEventHandler<ProgressTaskEventArgs> TaskInfo { add { m_decorated.TaskInfo += value; } remove { m_decorated.TaskInfo -= value; } }
        public event ProgressibleTaskEventHandler<ProgressTaskBlockingEventArgs> TaskBlockingRequest { add { m_decorated.TaskBlockingRequest += value; } remove { m_decorated.TaskBlockingRequest -= value; } }
        public event ProgressibleTaskEventHandler<ProgressTaskBlockingEventArgs> BeforeTaskBlockingRequest { add { m_decorated.BeforeTaskBlockingRequest += value; } remove { m_decorated.BeforeTaskBlockingRequest -= value; } }
        public event ProgressibleTaskEventHandler<ProgressTaskBlockingEventArgs> AfterTaskBlockingRequest { add { m_decorated.AfterTaskBlockingRequest += value; } remove { m_decorated.AfterTaskBlockingRequest -= value; } }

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
        public void Dispose() { m_decorated.Dispose(); }
        /// <summary>
        /// The state and errors produced by Init live on the wrapped object and are read back
        /// through the forwarding properties.
        /// </summary>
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
