/*
 * Counts nested busy periods and raises OnBusyChange: true on every Start, and false only when
 * Stop brings the counter back to zero. Both changes are handed to the supplied InvokeHandler, are
 * made under a private lock, and are logged.
 */
using System;
using System.Threading;
using Talvovik.Common.Interfaces;

namespace Talvovik.Common.Utils
{
    public class BusyHandler : IBusyHandler
    {
        public event Action<bool> OnBusyChange;

        int m_counter;
       readonly object m_syncObject;
       ILog m_log;
       InvokeHandler m_invoker;

       public BusyHandler(ILog log, InvokeHandler invoker)
        {
            m_syncObject = new object();
            m_log = log;
            m_invoker = invoker; 
        }

       public void Start()
        {
           m_invoker.Invoke(new ThreadStart(delegate
           {
               lock (m_syncObject)
               {
                   m_counter++;
                   m_log.Log(Logger.Severity.Info, "BusyHandler start:" + m_counter.ToString());
                   FireBusyChange(true);
               }
           }));    
        }

        public void Stop()
        {
            m_invoker.Invoke(new ThreadStart(delegate
            {
                lock (m_syncObject)
                {
                    m_counter--;
                    m_log.Log(Logger.Severity.Info, "BusyHandler stop:" + m_counter.ToString());

                    // For example, Start, Start, Stop, Stop raises true, true, and then false only
                    // after the second Stop.
                    if (m_counter == 0)
                    {
                        FireBusyChange(false);
                    }
                }
            }));
        }

        private void FireBusyChange(bool busy)
        {
            // The change is logged only when there is a subscriber.
            if (OnBusyChange != null)
            {
                m_log.Log(Logger.Severity.Info, "BusyHandler OnBusyChange:" + busy.ToString());
                OnBusyChange(busy);
            }
        }
    }
}
