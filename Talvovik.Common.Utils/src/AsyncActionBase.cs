using System.ComponentModel;

namespace Talvovik.Common.Utils
{
    /// <summary>
    /// An action whose work runs on a BackgroundWorker.
    /// </summary>
    public abstract class AsyncActionBase : ActionBase
    {
        protected BackgroundWorker m_backgroundWorker;
        DoWorkEventArgs m_currentWorkArgs;

        protected AsyncActionBase()
        {
            m_backgroundWorker = new BackgroundWorker();
            m_backgroundWorker.WorkerSupportsCancellation = true;
            // Kept first, so a Stop can mark the running work as cancelled.
            m_backgroundWorker.DoWork += StoreWorkArgs;
            m_backgroundWorker.DoWork += m_backgroundWorker_DoWork;
            m_backgroundWorker.RunWorkerCompleted += m_backgroundWorker_RunWorkerCompleted;
        }

        protected override void DoExecute()
        {
            FireOnBeforeActionStart();
            ExecuteInternal();
        }

        /// <summary>
        /// Starts the worker.
        /// </summary>
        protected virtual ActionState ExecuteInternal()
        {
            m_backgroundWorker.RunWorkerAsync();
            return ActionState.Started;
        }

        private void StoreWorkArgs(object sender, DoWorkEventArgs e)
        {
            m_currentWorkArgs = e;
        }

        /// <summary>
        /// Asks the worker to cancel; the running work sees it through its args' Cancel.
        /// </summary>
        protected override void StopInternal()
        {
            m_backgroundWorker.CancelAsync();
            if (m_currentWorkArgs != null)
                m_currentWorkArgs.Cancel = true;
        }

        protected abstract void m_backgroundWorker_DoWork(object sender, DoWorkEventArgs e);

        protected abstract void m_backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e);

        public override void Dispose()
        {
            m_backgroundWorker.DoWork -= StoreWorkArgs;
            m_backgroundWorker.DoWork -= m_backgroundWorker_DoWork;
            m_backgroundWorker.RunWorkerCompleted -= m_backgroundWorker_RunWorkerCompleted;
            m_backgroundWorker.Dispose();
        }
    }
}
