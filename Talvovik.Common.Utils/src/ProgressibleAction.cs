using System;
using Talvovik.Common.Interfaces;

namespace Talvovik.Common.Utils
{
	/// <summary>
	/// Abstract class for progressible action
	/// </summary>
	public abstract class ProgressibleAction : ActionBase, IProgressibleTask
	{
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

		/// <summary>
		/// The On* raisers below copy none of their events first, so a handler removed on another
		/// thread between the check and the call can cause a NullReferenceException.
		/// </summary>
		protected virtual void OnTaskBlockingRequest(object sender, ProgressTaskBlockingEventArgs args)
		{
			if (TaskBlockingRequest != null)
				TaskBlockingRequest(sender, args);
		}

		protected virtual void OnBeforeTaskBlockingRequest(object sender, ProgressTaskBlockingEventArgs args)
		{
			if (BeforeTaskBlockingRequest != null)
				BeforeTaskBlockingRequest(sender, args);
		}

		protected virtual void OnAfterTaskBlockingRequest(object sender, ProgressTaskBlockingEventArgs args)
		{
			if (AfterTaskBlockingRequest != null)
				AfterTaskBlockingRequest(sender, args);
		}


		protected virtual void OnTaskInfo(object sender, ProgressTaskEventArgs args)
		{
			if (TaskInfo != null)
				TaskInfo(sender, args);
		}

		protected virtual void OnTaskStarted(object sender, ProgressTaskEventArgs args)
		{
			if (TaskStarted != null)
				TaskStarted(sender, args);
		}

		protected virtual void OnTaskFinished(object sender, ProgressTaskEventArgs args)
		{
			if (TaskFinished != null)
				TaskFinished(sender, args);
		}

		protected virtual void OnTaskCanceled(object sender, ProgressTaskEventArgs args)
		{
			if (TaskCanceled != null)
				TaskCanceled(sender, args);
		}

		protected virtual void OnTaskTerminated(object sender, ProgressTaskEventArgs args)
		{
			if (TaskTerminated != null)
				TaskTerminated(sender, args);
		} 

		protected virtual void OnTaskFailed(object sender, FailedTaskEventArgs args)
		{
			if (TaskFailed != null)
				TaskFailed(sender, args);
		}

		protected virtual void OnTaskInProgress(object sender, ProgressTaskEventArgs args)
		{
			if (TaskInProgress != null)
				TaskInProgress(sender, args);
		}

		protected virtual void OnTaskSkipped(object sender, EventArgs args)
		{
			if (TaskSkipped != null)
				TaskSkipped(sender, args);
		}

		private TaskState m_taskLastState;
		public TaskState TaskLastState
		{
			get
			{
				return m_taskLastState;
			}
			set
			{
				m_taskLastState = value;
			}
		}

		/// <summary>
		/// Only subclasses may set this, unlike TaskLastState, which any caller may set.
		/// </summary>
		public TaskState AdditionalTaskLastState
		{
			get;
			protected set;
		}

		public IError Error
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Blocking message class
	/// </summary>
	public class ProgressTaskBlockingEventArgs : EventArgs
	{
		/// <summary>
		/// Set by the handler to answer the blocking request; the raiser reads it after the event
		/// returns.
		/// </summary>
		public object Reply { get; set; }

		private string m_diagnosticName;
		/// <summary>
		/// DiagnosticName property
		/// </summary>
		public string DiagnosticName
		{
			get
			{
				return m_diagnosticName;
			}
		}

		private InitializationObjectBase m_diagnosticObject;
		/// <summary>
		/// DiagnosticObject property
		/// </summary>
		public InitializationObjectBase DiagnosticObject
		{
			get
			{
				return m_diagnosticObject;
			}
		}

		private string m_blockingMessage;
		/// <summary>
		/// BlockingMessage property
		/// </summary>
		public string BlockingMessage
		{
			get
			{
				return m_blockingMessage;
			}
		}

		/// <summary>
		/// ProgressTaskBlockingEventArgs class constructor
		/// </summary>
		/// <param name="diagnosticName">Diagnostic name</param>
		/// <param name="diagnosticObject">Diagnostic object</param>
		/// <param name="blockingMessage">Blocking message</param>
		public ProgressTaskBlockingEventArgs(string diagnosticName, InitializationObjectBase diagnosticObject, string blockingMessage)
		{
			m_diagnosticName = diagnosticName;
			m_diagnosticObject = diagnosticObject;
			m_blockingMessage = blockingMessage;
		}
	}

	/// <summary>
	/// Arguments class for running thread
	/// </summary>
	public class ProgressTaskEventArgs : EventArgs
	{
		private int total;
		private int current;
		private string description;

		/// <summary>
		/// ProgressTaskEventArgs class constructor
		/// </summary>
		/// <param name="current" type="int">
		///   <para>
		///     Current step
		///   </para>
		/// </param>
		/// <param name="total" type="int">
		///   <para>
		///     Total steps
		///   </para>
		/// </param>
		/// <param name="description" type="string">
		///   <para>
		///     Description
		///   </para>
		/// </param>
		public ProgressTaskEventArgs(int current, int total, string description)
		{
			this.total = total;
			this.current = current;
			this.description = description;
		}

		/// <summary>
		/// ProgressTaskEventArgs class constructor
		/// </summary>
		/// <param name="description" type="string">
		///   <para>
		///     Description
		///   </para>
		/// </param>
		public ProgressTaskEventArgs(string description):this(1,1,description)
		{
		}

		/// <summary>
		/// Total property
		/// </summary>
		/// <value>
		///   <para>
		///     An integer.
		///   </para>
		/// </value>
		public int Total
		{
			get
			{
				return total;
			}
		}

		/// <summary>
		/// Current property
		/// </summary>
		/// <value>
		///   <para>
		///     An integer.
		///   </para>
		/// </value>
		public int Current
		{
			get
			{
				return current;
			}
		}

		/// <summary>
		/// Description property
		/// </summary>
		/// <value>
		///   <para>
		///     A string.
		///   </para>
		/// </value>
		public string Description
		{
			get
			{
				return description;
			}
		}


	}

	/// <summary>
	/// Error arguments for FailedTask
	/// </summary>
	public class FailedTaskEventArgs : EventArgs
	{
		private readonly IError m_error;

		/// <summary>
		/// FailedTaskEventArgs class constructor
		/// </summary>
		/// <param name="error" type="IError">
		///   <para>
		///     Error of the failed task
		///   </para>
		/// </param>
		public FailedTaskEventArgs(IError error)
		{
			m_error = error;
		}

		/// <summary>
		/// Error property
		/// </summary>
		/// <value>
		///   <para>
		///     An IError.
		///   </para>
		/// </value>
		public IError Error
		{
			get
			{
				return m_error;
			}
		}
	}

	public class DiagnosticPaneEnabledEventArgs : EventArgs
	{
		private readonly bool enabled;

		public DiagnosticPaneEnabledEventArgs(bool enabled)
		{
			this.enabled = enabled;
		}

		/// <summary>
		/// DiagnosticPaneEnabled property
		/// </summary>
		/// <value>
		///   <para>
		///     A bool.
		///   </para>
		/// </value>
		public bool Enabled
		{
			get
			{
				return enabled;
			}
		}


	}

	public class FormAPICloseEventArgs : EventArgs
	{
		// To receive response from DiagnosticsControl
		private bool cancel = false;
		public bool Cancel
		{
			get
			{
				return cancel;
			}
			set
			{
				cancel = value;
			}
		}
	}

	/// <summary>
	/// Tools bar handler event arguments class
	/// </summary>
	public class ToolsHandlerEventArgs : EventArgs
	{
		private string m_toolName;

		/// <summary>
		/// Constructor for ToolsHandlerEventArgs
		/// </summary>
		/// <param name="toolName">Tool name</param>
		/// <param name="tagObject">Tag object</param>
		/// <param name="toolState">New tool state</param>
		public ToolsHandlerEventArgs(string toolName, object tagObject, ToolState toolState)
		{
			m_toolName = toolName;
			m_toolState = toolState;
			this.tagObject = tagObject;
			// Starts true, so handlers must clear it themselves to leave the tool unchecked.
			this.Checked = true;
		}


		private ToolState m_toolState;
		/// <summary>
		/// ToolState property
		/// </summary>
		public ToolState ToolState
		{
			get
			{
				return m_toolState;
			}
		}

		/// <summary>
		/// ToolName property
		/// </summary>
		public string ToolName
		{
			get
			{
				return m_toolName;
			}
		}

		/// <summary>
		/// TagObject property
		/// </summary>
		public object TagObject
		{
			get
			{
				return this.tagObject;
			}
		}

		private object tagObject;

		/// <summary>
		/// Gets or sets the flag indicating whether the tool should be set to checked state
		/// Mainly intended for enabling/disabling the tool
		/// </summary>
		public bool Checked { get; set; }
	}

	/// <summary>
	/// Tool properties
	/// </summary>
	public struct ToolProperties
	{
		public bool ShowName;
		public bool FontBold;
		public String ImageName;
		public String ToolName;
		public String ToolTip;
		public String ToolCaption;
		public bool ToolEnabled;
		public bool CheckOnClick;
		public bool ShowImage;
		public bool ToolChecked;

		/// <summary>
		/// Constructor for ToolProperties
		/// </summary>
		public ToolProperties(bool showName, bool fontBold, String imageName, String toolName, String toolTip, String toolCaption,
			bool toolEnabled, bool checkOnClick, bool showImage, bool toolChecked)
		{
			ShowName = showName;
			FontBold = fontBold;
			ImageName = imageName;
			ToolName = toolName;
			ToolTip = toolTip;
			ToolCaption = toolCaption;
			ToolEnabled = toolEnabled;
			CheckOnClick = checkOnClick;
			ShowImage = showImage;
			ToolChecked = toolChecked;
		}
	}
}
