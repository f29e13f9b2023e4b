using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Talvovik.Common.Utils
{
	#region ProcessRunnerException
	/// <summary>
	/// Raised when start fails
	/// </summary>
	public class ProcessRunnerException : Exception
	{
		/// <summary>
		/// ProcessRunnerException ctor
		/// </summary>
		/// <param name="message">Error message</param>
		public ProcessRunnerException(string message):base(message)
		{
		}

		/// <summary>
		/// ProcessRunnerException ctor
		/// </summary>
		/// <param name="message">Error message</param>
		/// <param name="innerException">Inner exception</param>
		public ProcessRunnerException(string message, Exception innerException):base(message, innerException)
		{
		}
	}
	#endregion
	
	#region ProcessOutput
	/// <summary>
	/// Process output name and validation
	/// </summary>
	public struct ProcessResult
	{
		/// <summary>
		/// Output filename
		/// </summary>
		public string OutputFilename;

		/// <summary>
		/// ProcessResult ctor
		/// </summary>
		/// <param name="outputFilename">Output filename</param>
		public ProcessResult(string outputFilename)
		{
			OutputFilename = outputFilename;
		}
	}

	
	/// <summary>
	/// Process output
	/// </summary>
	public class ProcessOutput : List<ProcessResult>
	{
		/// <summary>
		/// ID
		/// </summary>
		public int ID;

		/// <summary>
		/// ProcessOutput ctor
		/// </summary>
		/// <param name="id">Identifier</param>
		public ProcessOutput(int id)
		{
			ID = id;
		}
	}
	#endregion

	#region ProcessRunnerArguments class
	/// <summary>
	/// ProcessRunnerAruments 
	/// </summary>
	public class ProcessRunnerArguments
	{
		#region Data members
		/// <summary>
		/// Executable filename
		/// </summary>
		protected string m_exeFilename;

		/// <summary>
		/// Addtional paths 
		/// </summary>
		protected string m_additionalPaths;

		/// <summary>
		/// Working directory
		/// </summary>
		protected string m_workingDir;

		/// <summary>
		/// Arguments
		/// </summary>
		protected string m_arguments;

		/// <summary>
		/// Timeout
		/// </summary>
        public int Timeout { get; set; }

		/// <summary>
		/// ID
		/// </summary>
		protected int m_id;

		/// <summary>
		/// Output names
		/// </summary>
		protected string[] m_outputNames;
		#endregion

		#region Ctor
		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="exeFilename">Executable file to run</param>
		/// <param name="additionalPaths">Additional paths appended to PATH</param>
		/// <param name="workingDir">Working directory</param>
		/// <param name="arguments">Arguments</param>
		/// <param name="id">Identifier (if not relevant, use 0)</param>
		/// <param name="outputNames">List of output names to verify</param>
		public ProcessRunnerArguments(string exeFilename, string additionalPaths, 
			string workingDir, string arguments, int id, string[] outputNames)
		{
			m_exeFilename = exeFilename;
			m_additionalPaths = additionalPaths;
			m_workingDir = workingDir;
			m_arguments = arguments;
			m_id = id;
			m_outputNames = outputNames;
		}
		#endregion

		#region To string
		/// <summary>
		/// Get a string representation of this object
		/// </summary>
		public override string ToString()
		{
			return m_arguments;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Executable file
		/// </summary>
		public string ExeFilename
		{
			get { return m_exeFilename; }
			set { m_exeFilename = value; }
		}

		/// <summary>
		/// Addtional paths
		/// </summary>
		public string AdditionalPaths
		{
			get { return m_additionalPaths; }
			set { m_additionalPaths = value; }
		}
		/// <summary>
		/// Working directory
		/// </summary>
		public string WorkingDir
		{
			get { return m_workingDir; }
			set { m_workingDir = value; }
		}

		/// <summary>
		/// Arguments
		/// </summary>
		public string Arguments
		{
			get { return m_arguments; }
			set { m_arguments = value; }
		}

		/// <summary>
		/// Identifier
		/// </summary>
		public int ID
		{
			get { return m_id; }
			set { m_id = value; }
		}

		/// <summary>
		/// List of output names to verify
		/// </summary>
		public string[] OutputNames
		{
			get { return m_outputNames; }
			set { m_outputNames = value; }
		}
		#endregion
	}
	#endregion

	/// <summary>
    /// Runner of external processes
    /// </summary>
    public class ProcessRunner
    {
		#region Delegates and events
		/// <summary>
		/// Delegate: output message received
		/// </summary>
		/// <param name="processName">Process name</param>
		/// <param name="id">Identifier</param>
		/// <param name="message">Message</param>
		public delegate void OutputDataReceived(string processName, int id, string message);

		/// <summary>
		/// Provides notification when standard output is available
		/// </summary>
		public event OutputDataReceived OnOutputDataReceived;

		/// <summary>
		/// Fire OnOutputDataReceived
		/// </summary>
		private void FireOnOutputDataReceived(string processName, int id, string message)
		{
			if (OnOutputDataReceived != null)
				OnOutputDataReceived(processName, id, message);
		}

		/// <summary>
		/// Delegate: Output file created
		/// </summary>
		/// <param name="processName">Process name</param>
		/// <param name="id">Identifier</param>
		/// <param name="filename">Output file name</param>
		/// <param name="last">True if last</param>
		public delegate void OutputFileCreated(string processName, int id, string filename, bool last);

		/// <summary>
		/// Provides notification when output file is created
		/// </summary>
		public event OutputFileCreated OnOutputFileCreated;

		/// <summary>
		/// Fire OnOutputFileCreated
		/// </summary>
		private void FireOnOutputFileCreated(string processName, int id, string filename, bool last)
		{
			if (OnOutputFileCreated != null)
				OnOutputFileCreated(processName, id, filename, last);
		}

		/// <summary>
		/// Delegate: Output file not created
		/// </summary>
		/// <param name="processName">Process name</param>
		/// <param name="id">Identifier</param>
		/// <param name="filename">Output file name</param>
		/// <param name="last">True if last</param>
		public delegate void OutputFileNotCreated(string processName, int id, string filename, bool last);

		/// <summary>
		/// Provides notification when output file was not created
		/// </summary>
		public event OutputFileNotCreated OnOutputFileNotCreated;

		/// <summary>
		/// Fire OnOutputFileNotCreated
		/// </summary>
		private void FireOnOutputFileNotCreated(string processName, int id, string filename, bool last)
		{
			if (OnOutputFileNotCreated != null)
				OnOutputFileNotCreated(processName, id, filename, last);
		}
		#endregion

		#region Data members
		/// <summary>
		/// Logger instance
		/// </summary>
		protected ILog m_logger;

		/// <summary>
		/// Key: Running process; Value: process output
		/// </summary>
		protected Dictionary<Process, ProcessOutput> m_runningProcesses;
		#endregion

		#region Ctor
		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="logger">Logger instance</param>
		public ProcessRunner(ILog logger)
		{
			m_logger = logger;
			m_runningProcesses = new Dictionary<Process, ProcessOutput>();
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Clear internal data members
		/// </summary>
		public void Clear()
		{
			lock (m_runningProcesses)
			{
				m_runningProcesses.Clear();
			}
		}

		/// <summary>
		/// Run process
		/// </summary>
		/// <param name="arguments">Process running arguments</param>
		public virtual void RunProcess(ProcessRunnerArguments arguments)
		{
			ProcessStartInfo psi = CreatePsi(arguments);

			var p = new Process();
			p.StartInfo = psi;
			p.EnableRaisingEvents = true;

			p.ErrorDataReceived += new DataReceivedEventHandler(Process_ErrorDataReceived);
			p.OutputDataReceived += new DataReceivedEventHandler(Process_OutputDataReceived);
			p.Exited += new EventHandler(Process_Exited);

			try
			{
				lock (m_runningProcesses)
				{
					// Registered before Start so that Process_Exited, which may fire as soon as
					// the process ends, always finds the entry.
					var output = new ProcessOutput(arguments.ID);
					AddProcessOutput(arguments, output);
					m_runningProcesses.Add(p, output);
				}

				// Reading must begin after Start; without both Begin calls the redirected pipes
				// are never drained and the DataReceived events never fire.
				p.Start();
				p.BeginErrorReadLine();
				p.BeginOutputReadLine();
			}
			catch (Exception ex)
			{
				lock (m_runningProcesses)
				{
					// Undoes the registration so that a process that never started is not later
					// reported or killed.
					m_runningProcesses.Remove(p);
				}
				throw new ProcessRunnerException(String.Format("Can't start Data Processing Module process '{0}'", psi.FileName), ex);
			}
		}

		/// <summary>
		/// Create process start info
		/// </summary>
		private ProcessStartInfo CreatePsi(ProcessRunnerArguments arguments)
		{
			var psi = new ProcessStartInfo();
			psi.FileName = arguments.ExeFilename;
			// ToString returns only the raw argument string; the caller supplies any quoting.
			psi.Arguments = arguments.ToString();
			psi.WorkingDirectory = arguments.WorkingDir;
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			psi.RedirectStandardError = true;
			m_logger.Log(Logger.Severity.Debug, "Start Data Processing Module process: ", psi.FileName);
			m_logger.Log(Logger.Severity.Debug, "Arguments: ", psi.Arguments);

			// Appended with no separator, so AdditionalPaths must begin with ';' to form a new
			// PATH entry.
			if (null != arguments.AdditionalPaths && arguments.AdditionalPaths.Length>0)
			{
				// Affects only the child's environment; this process's PATH is left unchanged.
				psi.EnvironmentVariables["PATH"] = psi.EnvironmentVariables["PATH"]+arguments.AdditionalPaths;
				m_logger.Log(Logger.Severity.Debug, "Additional Paths Arguments: ", arguments.AdditionalPaths);
			}

			psi.CreateNoWindow = true;

			return psi;
		}

		/// <summary>
		/// Run process synchronuously
		/// </summary>
		/// <param name="arguments">Process running arguments</param>
		/// <returns>Process success</returns>
		public virtual bool RunProcessSync(ProcessRunnerArguments arguments)
		{
			// Output is redirected and drained unread, so a tool that writes a lot never fills the
			// pipe and stalls.
			ProcessStartInfo psi = CreatePsi(arguments);

			using (var p = new Process())
			{
				p.StartInfo = psi;
				p.Start();
				p.BeginOutputReadLine();
				p.BeginErrorReadLine();

				// A timeout returns false and leaves the process running; ExitCode is read only after
				// a completed wait.
				return p.WaitForExit(arguments.Timeout) && p.ExitCode == 0;
			}
		}

		/// <summary>
		/// Add process output
		/// </summary>
		/// <param name="arguments">Arguments</param>
		/// <param name="processOutput">Process output</param>
		public virtual void AddProcessOutput(ProcessRunnerArguments arguments, ProcessOutput processOutput)
		{
			// Throws NullReferenceException if OutputNames is null; an empty array registers the
			// process but reports no files at exit.
			for (int i = 0; i < arguments.OutputNames.Length; i++)
				processOutput.Add(new ProcessResult(arguments.OutputNames[i]));
		}

		/// <summary>
		/// Validation process
		/// </summary>
		/// <param name="p">Process to validate</param>
		protected virtual bool Validate(Process p)
		{
			// Subclasses may reject output by process; a false result reports every file as not
			// created, even files that exist.
			return true;
		} 
		#endregion

		#region Private methods

		/// <summary>
		/// Raised when process exits, notifies about the output files
		/// </summary>
		/// <param name="sender">Process</param>
		/// <param name="e">Process exit arguments</param>
		private void Process_Exited(object sender, EventArgs e)
		{
			var p = (Process)sender;
			ProcessOutput processOutput = null;
			string processName = "";
			lock (m_runningProcesses)
			{
				// Missing when KillRunningProcesses or Clear already removed it, and then nothing
				// is reported twice.
				if (m_runningProcesses.ContainsKey(p))
				{
					processName = GetProcessName(p);
					processOutput = m_runningProcesses[p];
					// Removed under the lock, but the events fire after it is released, so
					// handlers may start new processes without deadlock.
					m_runningProcesses.Remove(p);
				}
			}

			// Check output files
			if (null != processOutput)
			{
				int i = 0;
				foreach (var output in processOutput)
				{
					// Example: with 3 outputs, last is true only for the third, so handlers can
					// tell when the batch is finished.
					var last = (++i == processOutput.Count);
					if (File.Exists(output.OutputFilename) && Validate(p))
					{
						FireOnOutputFileCreated(processName, processOutput.ID, output.OutputFilename, last);
					}
					else
					{
						FireOnOutputFileNotCreated(processName, processOutput.ID, output.OutputFilename, last);
					}
				}
			}
		}

		/// <summary>
		/// Kill running processes
		/// </summary>
		public void KillRunningProcesses()
		{
			// Clean up
			lock (m_runningProcesses)
			{
				foreach (KeyValuePair<Process, ProcessOutput> pair in m_runningProcesses)
				{
					var p = pair.Key;
					// Unhooked before Kill so the Exited handler does not report these outputs a
					// second time.
					p.Exited -= new EventHandler(Process_Exited);
					p.OutputDataReceived -= new DataReceivedEventHandler(Process_OutputDataReceived);
					p.ErrorDataReceived -= new DataReceivedEventHandler(Process_ErrorDataReceived);

					var processOutput = pair.Value;
					try
					{
						// Kill throws if the process has already exited; that case is ignored and
						// the outputs are still reported as not created.
						p.Kill();
					}
					catch
					{
					}

					int i = 0;
					foreach (var output in processOutput)
					{
						var last = (++i == processOutput.Count);
						// These handlers run while the lock is held, so they must not call back
						// into this runner from another thread that needs the lock.
						FireOnOutputFileNotCreated(GetProcessName(p), processOutput.ID, output.OutputFilename, last);
					}
				}
				m_runningProcesses.Clear();
			}
		}

		/// <summary>
		/// Get indication if there are running processes
		/// </summary>
		public bool IsProcessRunning
		{
			get
			{
				// Read without the lock, so the value may already be outdated when the caller uses
				// it.
				return m_runningProcesses.Count > 0;
			}
		}

		/// <summary>
		/// Raised when process writes to standard output
		/// </summary>
		/// <param name="sender">Process object</param>
		/// <param name="e">Process output data</param>
		private void Process_OutputDataReceived(object sender, DataReceivedEventArgs e)
		{
			var p = (Process)sender;
			// Logged without a null check; e.Data is null when the stream ends.
			m_logger.Log(Logger.Severity.Debug, GetProcessName(p), e.Data);

			lock (m_runningProcesses)
			{
				if (m_runningProcesses.ContainsKey(p))
				{
					var processName = GetProcessName(p);
					var processOutput = m_runningProcesses[p];
					FireOnOutputDataReceived(processName, processOutput.ID, e.Data);
				}
			}
		}

		/// <summary>
		/// Raised when process writes to standard error
		/// </summary>
		/// <param name="sender">Process object</param>
		/// <param name="e">Process output data</param>
		private void Process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
		{
			if (null != e.Data)
				m_logger.Log(Logger.Severity.Error, String.Format("Process {0}, error {1}", GetProcessName((Process)sender), e.Data));
		}

		/// <summary>
		/// Get process name from process
		/// </summary>
		/// <param name="p">Process</param>
		/// <returns>Process name</returns>
		private string GetProcessName(Process p)
		{
			if (null == p)
				return string.Empty;

			// Strips surrounding quotes before taking the name. Example: "\"C:\\t\\a.exe\"" gives
			// "a.exe".
			if (p.StartInfo.FileName.StartsWith("\""))
			{
				int n = p.StartInfo.FileName.Length;
				return Path.GetFileName(p.StartInfo.FileName.Substring(1, n - 2));
			}
			else
				return Path.GetFileName(p.StartInfo.FileName);
		}
		#endregion
	}
}
