/*
 * Passes progress calls straight to an ITaskControl pane and raises the pane's start and stop
 * requests again as its own events, with the pane's sender and args unchanged. The constructor
 * subscribes to the pane and nothing unsubscribes, so the pane's events keep a reference to this
 * handler.
 */
using Talvovik.Common.Interfaces;

namespace Talvovik.Common.Utils
{
	public class ProgressHandler : IProgressHandler
	{
		private readonly ITaskControl m_taskControlPane;

		public event System.EventHandler TaskStartRequested;

		protected virtual void OnTaskStartRequest(object sender, System.EventArgs args)
		{
			// With no handler attached, the request is dropped.
			if (TaskStartRequested != null)
				TaskStartRequested.Invoke(sender, args);
		}

		public event System.EventHandler TaskStopRequested;

		protected virtual void OnTaskStopRequest(object sender, System.EventArgs args)
		{
			if (TaskStopRequested != null)
				TaskStopRequested.Invoke(sender, args);
		}

		public ProgressHandler(ITaskControl taskControlPane)
		{
			m_taskControlPane = taskControlPane;
			m_taskControlPane.TaskStartRequested += OnTaskStartRequest;
			m_taskControlPane.TaskStopRequested += OnTaskStopRequest;
		}

		public void SendProgress(int total, int current, string description)
		{
			m_taskControlPane.SendProgress(total, current, description);
		}

		public void StartProgress()
		{
			m_taskControlPane.StartProgress();
		}

		public void StopProgress()
		{
			m_taskControlPane.StopProgress();
		}

	}
}
