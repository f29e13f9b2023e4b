/*
 * Ties an action to a ProcessRunner's output files. It does not start the process; it listens for
 * the runner's file events and finishes when the subclass's OnFileCreatedInternal reports that
 * every expected file exists. A file reported as not created, or an exception while handling a
 * created file, ends the action as Error. Stopping detaches from the runner, kills its running
 * processes and drops it.
 */
using System;

namespace Talvovik.Common.Utils
{
    public abstract class ActionProcessBase<T> : ActionBase where T : ProcessRunner
    {
        bool m_allFilesCreated;
        protected ILog m_log;

        public T Process { get; private set; }

        abstract protected bool OnFileCreatedInternal(string processName, int id, string filename);

        public event FileCreatedEventHandler<T> OnFileCreated;

        public ActionProcessBase(T processRunner, ILog log)
        {
            m_allFilesCreated = false;
            m_log = log;
            Process = processRunner;
            Process.OnOutputFileCreated += ProcessOnOutputFileCreated;
            Process.OnOutputFileNotCreated += ProcessOnOutputFileNotCreated;
        }


        /// <summary>
        /// The last flag is not read, so any single missing file fails the action.
        /// m_allFilesCreated is also set, so a later DoExecute reports the action finished.
        /// </summary>
        protected virtual void ProcessOnOutputFileNotCreated(string processName, int id, string filename, bool last)
        {
            lock (SyncObject)
            {
                FailureException = new Exception("Matlab module failed.");
                m_allFilesCreated = true;
            }
            FireActionFinished();
        }

        /// <summary>
        /// Events arriving after StopInternal has nulled Process are ignored. For example, a
        /// subclass waiting for two files returns false on the first event and true on the second,
        /// and the finish is then raised outside the lock.
        /// </summary>
        protected void ProcessOnOutputFileCreated(string processName, int id, string filename, bool last)
        {
            bool allFilesCreated = false;
            lock (SyncObject)
            {
                try
                {
                    if (Process != null)
                    {
                        m_allFilesCreated = OnFileCreatedInternal(processName, id, filename);
                        FireOnFileCreated(filename);
                        allFilesCreated = m_allFilesCreated;
                    }
                }
                catch (Exception exc)
                {
                    // Errors from the subclass or file handlers are logged and end the action with
                    // that failure, as a file that was not created does.
                    m_log.Log(exc);
                    FailureException = exc;
                    m_allFilesCreated = allFilesCreated = true;
                }
            }
            if (allFilesCreated)
                FireActionFinished();
        }

        private void FireOnFileCreated(string file)
        {
            if (OnFileCreated != null)
                OnFileCreated(this, file);
        }

        /// <summary>
        /// Reports Completed and finishes at once only if all files were already handled. Otherwise
        /// it reports Started, and the file events finish the action later.
        /// </summary>
        protected override void DoExecute()
        {
            lock (SyncObject)
            {
                State = m_allFilesCreated ? ActionState.Completed : ActionState.Started;
            }
            if (State == ActionState.Completed)
                FireActionFinished();
        }

        protected override void StopInternal()
        {
            lock (SyncObject)
            {
                if (Process != null)
                {
                    Process.OnOutputFileNotCreated -= ProcessOnOutputFileNotCreated;
                    Process.OnOutputFileCreated -= ProcessOnOutputFileCreated;
                    Process.KillRunningProcesses();
                    Process = null;
                }
            }
        }

        public override void Dispose()
        {
            StopInternal();
        }
    }
}
