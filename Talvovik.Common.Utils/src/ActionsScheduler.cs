using System;
using System.Collections.Generic;
using System.Collections.Concurrent;

using System.Threading;
using Talvovik.Common.Interfaces;

namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Runs queued action managers round robin on one worker thread. It raises FinishedAll when all
    /// of them are done and DeadlockDetected when a full pass starts nothing.
    /// </summary>
    public class ActionsScheduler
    {
        protected List<IActionManager> m_scansList;
        private AutoResetEvent m_event;
        private Thread m_thread;
        private ILog m_Log;
        private string m_name;
        private bool m_setEvent;

        /// <summary>
        /// Add\Remove queues are used to handle requests coming from ManagerReadyForAction() when we are currtently iterate over  m_scansList
        /// and cannot modify it directly
        /// </summary>
        protected Queue<IActionManager> m_removeQueue;
        protected Queue<IActionManager> m_addQueue;

        public event EventHandler FinishedAll;
        public event EventHandler DeadlockDetected;


        /// <summary>
        /// Creates the thread, containers.
        /// </summary>
        public ActionsScheduler(string name, bool setEvent, ILog log)
        {
            m_name = name;
            m_Log = log;
            m_setEvent = setEvent;
            m_scansList = new List<IActionManager>();
            m_removeQueue = new Queue<IActionManager>();
            m_addQueue = new Queue<IActionManager>();
            // When setEvent is true the event starts signalled, so the first pass runs without
            // waiting for a manager to become ready.
            m_event = new AutoResetEvent(setEvent);
        }


        protected void StartScheduling()
        {
            if (this.m_thread != null)
            {
                // Only one worker thread at a time: the old one is aborted and joined before a new
                // one is made.
                m_thread.Abort();
                m_thread.Join();
                m_thread = null;
            }

            m_thread = new Thread(new ThreadStart(this.Schedule));
            m_thread.Name = m_name;
            if (m_setEvent)
                this.m_event.Set();
            m_thread.Start();
        }

        /// <summary>
        /// Starts schedulimg. the param is the ID of the opertaion to schedule. The operatio is supposed to be startet after BeforeStart call.
        /// </summary>
        public virtual void Start(params IActionManager[] list)
         {
             // An empty list is rejected, because a scheduler with no managers would never raise
             // FinishedAll.
             if(list.Length == 0)
                 throw new Exception("Empty scan managers list.");

             // Queues waiting from an earlier run are dropped, so old add or remove requests
             // cannot reach the new set of managers. The managers of that run are unhooked first,
             // and the lists change under the lock that a running pass holds.
             lock (m_scansList)
             {
                 foreach (IActionManager mngr in m_scansList)
                 {
                     UnregisterManagerInternal(mngr);
                 }
                 ClearLists();
                 foreach(IActionManager mngr in list)
                 {
                     AddManagerInternal(mngr);
                 }
             }
             StartScheduling();
         }

        protected void ClearLists()
        {
            m_removeQueue.Clear();
            m_addQueue.Clear();
            m_scansList.Clear();
        }

        /// <summary>
        /// Add a manager for scheduling.
        /// </summary>
        /// <param name="manager"></param>
        protected virtual void AddManagerInternal(IActionManager manager)
        {
            // Duplicates are refused before the handler is attached, so each manager raises
            // ready-for-action into the scheduler only once.
            if(m_scansList.Contains(manager))
            {
                
                    throw new Exception("Duplicate action manager");
                
            }
            manager.OnReadyForAction += ActionManagerOnReadyForAction;
            m_scansList.Add(manager);
        }

        protected void UnregisterManagerInternal(IActionManager manager)
        {
            // Only the event is detached; removing the manager from m_scansList is up to the
            // caller.
            manager.OnReadyForAction -= ActionManagerOnReadyForAction;
        }

        /// <summary>
        /// 'END' the action queue, including abortion of the scheduler, continueing of all the queued operation and wait. Does not allow addition of operations.
        /// </summary>
        public void Finish()
        {

            //abort thread
            if (m_thread != null && Thread.CurrentThread != m_thread)
            {
                // Not done when called from the scheduler thread itself, because joining would
                // wait on itself forever.
                m_thread.Abort();
                m_thread.Join();
                m_thread = null;
            }

            // Runs without locking m_scansList, unlike Stop and the scheduling pass.
            foreach (IActionManager action in m_scansList)
            {
                UnregisterManagerInternal(action);
            }
            m_scansList.Clear();
        }

        public void Stop()
        {
            // Holds the same lock as a scheduling pass, so stopping never overlaps a pass. On the
            // scheduler thread, the monitor can be entered again.
            lock(m_scansList)
            {
                foreach (IActionManager mngr in m_scansList)
                {
                    try
                    {
                        UnregisterManagerInternal(mngr);
                        // An exception from one manager is logged and the loop carries on, so
                        // every manager is still stopped.
                        mngr.Stop();
                    }
                    catch (Exception ex)
                    {
                        WriteLog(Logger.Severity.Error, "Exception during stopping the action. " + ex.ToString());
                    }
                }

                // Pending add and remove requests are dropped along with the managers.
                ClearLists();
            }
        }

        #region loging
        
        protected void WriteLog(Exception e)
        {
            m_Log.Log(Logger.Severity.Error, m_name);
            m_Log.Log(e);
        }

        protected void WriteLog(Logger.Severity severity, string str)
        {
            m_Log.Log(severity, string.Format("{0} : {1}", m_name, str));
        }
        
        #endregion

        #region event handlers for managers
        /// <summary>
        /// Called whenever one of the plugins get no data to process.
        /// adds a plugin to the ready to start queue (means, ass soon as possible we start the plugin)
        /// sets the event handle so as scheduler will get processor time
        /// </summary>
        private void ActionManagerOnReadyForAction(object sender, EventArgs e)
        {
            IActionManager mngr = (IActionManager) sender;
            ManagerReadyForAction(mngr);
        }
        #endregion

        /// <summary>
        /// add Manager to queue to start and set scheduler event
        /// </summary>
        /// <param name="mngr"></param>
        protected void ManagerReadyForAction(IActionManager mngr)
        {
            // Runs on the manager's thread; the hook only logs, and the scheduler thread does the
            // work after the event is set.
            OnReadyForAction(mngr);
            SetScheduleEvent();
        }

        /// <summary>
        /// just set the event on scan managers list
        /// </summary>
        protected void SetScheduleEvent()
        {
            // AutoResetEvent keeps one signal, so several ready calls before a wait cause only one
            // extra pass.
            m_event.Set();
        }

        protected virtual void OnReadyForAction(IActionManager mngr)
        {
            WriteLog(Logger.Severity.Debug, string.Format("ActionManagerOnReadyForAction ID {0}", mngr.ID));
        }
        
#region Scheduling
        private void Schedule()
        {
            // Remembers the first manager that reported Blocked, so the next pass starts with it
            // instead of at index 0.
            IActionManager prevFirstBlockedActionManager = null;
            IActionManager currActionManager = null;

            while (true)
            {
                try
                {
                    // The thread waits here between passes; each pass is started by a manager that
                    // is ready or by Start.
                    m_event.WaitOne();

                    lock (m_scansList)
                    {
                        // Removals are applied before additions, so a manager can be removed and
                        // added again in the same pass.
                        HandleRemoveRequest();
                        HandleAddRequest();

                        if (m_scansList.Count > 0)
                        {
                            bool finish = true;
                            // Assumed true until some manager starts, completes, fails or keeps
                            // the turn. If a whole pass ends with it still true, every manager was
                            // Blocked.
                            bool deadlock = (m_scansList.Count != 0);
                            int turnsHandedOn = 0;
                            if (prevFirstBlockedActionManager != null)
                            {
                                if (m_scansList.IndexOf(prevFirstBlockedActionManager) != -1)
                                {
                                    currActionManager = prevFirstBlockedActionManager;
                                }
                                prevFirstBlockedActionManager = null;
                            }
                            // The pass ends once every manager has handed on its turn once, or
                            // when one keeps the turn.
                            while (turnsHandedOn < m_scansList.Count)
                            {
                                // If the current manager was removed, scheduling starts again at
                                // the head of the list.
                                if ((currActionManager == null) || (m_scansList.IndexOf(currActionManager) == -1))
                                {
                                    currActionManager = m_scansList[0];
                                }
                                WriteLog(Logger.Severity.Debug, string.Format("current manager index: {0}, ID {1}", m_scansList.IndexOf(currActionManager), currActionManager.ID));
                                ActionState res = ActionState.FinishedAll;
                                bool innerException = false;
                                try
                                {
                                    // The manager's own sync object keeps its state from changing
                                    // on other threads while it starts an action.
                                    lock (currActionManager.SyncObject)
                                    {
                                        res = currActionManager.StartCurrentAction();
                                    }
                                    WriteLog(Logger.Severity.Debug, string.Format("manager index: {0}, set current action result: {1}", m_scansList.IndexOf(currActionManager), res));
                                    switch (res)
                                    {
                                        case ActionState.Blocked:             // The action cannot be done in the curr state of the manager
                                            {
                                                finish = false;
                                                if (prevFirstBlockedActionManager == null)
                                                {
                                                    prevFirstBlockedActionManager = currActionManager;
                                                }
                                                break;
                                            }
                                        case ActionState.Started:             // The action was successfully started (the response will appear later)
                                            {
                                                finish = false;
                                                deadlock = false;
                                                break;
                                            }
                                        case ActionState.Completed:             // The action was successfully finished instantly
                                            {
                                                finish = false;
                                                deadlock = false;
                                                break;
                                            }
                                        case ActionState.FinishedAll:         //the manager has finished all the operations in the list - it might be requeued later
                                        case ActionState.Error:
                                            {
                                                // Only queued for removal: removing here would
                                                // change the list while it is being walked.
                                                lock (m_removeQueue)
                                                    m_removeQueue.Enqueue(currActionManager);//Cannot remove indexed elementes since during this state the operator stop things
                                                deadlock = false;
                                                // Revert might be done in the StopOperation()
                                                if (res == ActionState.Error)
                                                {
                                                    // Error goes to the catch below, which stops the
                                                    // manager, logs it and checks whether it is
                                                    // critical.
                                                    throw new Exception("Error in manager", currActionManager.FailureException);
                                                }
                                                break;
                                            }
                                        default:
                                            {
                                                string errMessage = string.Format("Unknown Action State {0}", res);
                                                WriteLog(Logger.Severity.Error, errMessage);
                                                throw new Exception(errMessage);
                                            }
                                    }
                                }
                                catch (Exception rse)
                                {
                                    innerException = true;
                                    deadlock = false;
                                    // Stop may throw here. That goes to the outer catches; if it
                                    // is not a FatalException, it ends the scheduler thread.
                                    currActionManager.Stop(rse);
                                    lock (m_removeQueue)
                                        if (!m_removeQueue.Contains(currActionManager)) // an Error result queued it already
                                            m_removeQueue.Enqueue(currActionManager);
                                        //Cannot remove indexed elementes since during this state the operator stop things

                                    WriteLog(Logger.Severity.Error, string.Format("Failed to run Action Manager {0}", currActionManager.ID));
                                    WriteLog(rse);
                                    if (currActionManager.Critical)
                                    {
                                        // A failure in a critical manager ends the whole run: it
                                        // is caught below, which stops every manager and reports
                                        // FinishedAll.
                                        throw new FatalException(string.Format("Fatal exception occurred in ActionManager {0}", currActionManager.ID));
                                    }
                                }
                                // A manager keeps the turn after Started or Completed unless it
                                // allows switching. Keeping the turn ends the pass; the next ready
                                // signal goes on with that same manager.
                                if (currActionManager.AllowOperationSwitch || innerException || (res == ActionState.FinishedAll) || (res == ActionState.Blocked))
                                {
                                    ++turnsHandedOn;
                                    // set the next schadule manager
                                    int nextIndex = m_scansList.IndexOf(currActionManager);
                                    ++nextIndex;
                                    if (nextIndex >= m_scansList.Count)
                                    {
                                        nextIndex = 0;
                                    }
                                    currActionManager = m_scansList[nextIndex];
                                }
                                else
                                {
                                    deadlock = false;

                                    prevFirstBlockedActionManager = null;
                                    break;
                                }
                            }
                            // Both events are raised on the scheduler thread while m_scansList is
                            // locked, so handlers that lock it from another thread will block.
                            if (deadlock)
                            {
                                OnBlockedAll();
                            }
                            if (finish)
                            {
                                OnFinishedAll();
                            }
                        }
                    }
                }
                catch (ThreadAbortException)
                {
                    // The abort is handled and the loop goes on; the thread stops when the abort
                    // is raised again at the end of the catch.
                    WriteLog(Logger.Severity.Info, "Stopping action scheduler.");
                }
                catch (FatalException)
                {
                    WriteLog(Logger.Severity.Info, "Stopping action scheduler due to fatal exception.");
                    // After a fatal stop the list is empty, so later passes do nothing until Start
                    // is called again.
                    Stop();
                    OnFinishedAll();
                }
            }
        }

        /// <summary>
        /// Handles ActionManager removal request in the queue m_removeQueue.
        /// To be called ONLY from Scheduling() function when iterator is locked on m_scansList and thus avoided
        /// simultaneous UnregisterManager() execution, which may cause an exception.
        /// </summary>
        protected virtual void HandleRemoveRequest()
        {
            lock (m_removeQueue)
            {
                while(m_removeQueue.Count > 0)
                {
                    IActionManager mngr = m_removeQueue.Dequeue();
                    UnregisterManagerInternal(mngr);
                    m_Log.Log(Logger.Severity.Info, string.Format("Removing Manager ID {0}", mngr.ID));
                    
                    var mngrExc = mngr.FailureException;
                    if(mngrExc != null)
                    {
                        m_Log.Log(mngrExc);
                    }
                    // The manager is told it was removed, even if it already finished normally. An
                    // exception from its Stop is logged, as in Stop, and the removal goes on.
                    try
                    {
                        mngr.Stop(new ManagerRemovedException());
                    }
                    catch (Exception ex)
                    {
                        WriteLog(Logger.Severity.Error, "Exception during stopping the action. " + ex.ToString());
                    }
                    
                    m_scansList.Remove(mngr);
                }
            }
        }

        /// <summary>
        /// Handles ActionManager insertion request from ManagerReadyForAction handler addQueue. Adds the 
        /// Schedules manager into the list of scannign managers. To be called only when queue lock is obtained when 
        /// running through m_scansList 
        /// </summary>
        protected virtual void HandleAddRequest()
        {
            lock (m_addQueue)
            {
                while (m_addQueue.Count > 0)
                {
                    var mngr = m_addQueue.Dequeue();
                    AddManagerInternal(mngr);
                }
            }
        }

        #endregion

        #region Event Handling

        protected virtual void OnBlockedAll()
        {
            WriteLog(Logger.Severity.Debug, m_name + " : Deadlock");
            FireDeadlockDetected();
        }

        private void FireDeadlockDetected()
        {
            if (DeadlockDetected != null)
            {
                // Raised with null EventArgs, not EventArgs.Empty, so handlers must not use the
                // args.
                DeadlockDetected(this, null);
            }
        }

        protected virtual void OnFinishedAll()
        {
            FireFinishedAll();
        }

        private void FireFinishedAll()
        {
            if (this.FinishedAll != null)
                FinishedAll(this, null);
        }

        #endregion
    }
}
