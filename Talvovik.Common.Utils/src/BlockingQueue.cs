/*
 * A thread-safe FIFO queue whose readers wait on the SyncRoot monitor until an item arrives, the
 * queue is closed, adding is stopped, or the timeout passes. After StopAdding, readers drain the
 * items left and then get ExceptionBlockingQueueEnd; the first reader to meet the end closes the
 * queue. Close on its own empties the queue and wakes all waiters, which then throw
 * InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Talvovik.Common.Utils
{
    public class BlockingQueue<T>
    {
        bool m_open;
        Queue<T> m_queue;
        public readonly object SyncRoot = new object();
        bool m_canAdd=true;

        public BlockingQueue(IEnumerable<T> col)
        {
            m_queue = new Queue<T>(col);
            m_open = true;
        }

        public BlockingQueue(int capacity)
        {
            m_queue = new Queue<T>(capacity);
            m_open = true;
        }

        public BlockingQueue()
        {
            m_queue = new Queue<T>();
            m_open = true;
        }

        public bool Closed
        {
            get { return !m_open; }
        }

        public int Count
        {
            get { return m_queue.Count; }
        }

        ~BlockingQueue()
        {
            Close();
        }

        public void Clear()
        {
            lock (SyncRoot)
            {
                m_queue.Clear();
            }
        }

        public void Close()
        {
            lock (SyncRoot)
            {
                m_open = false;
                Clear();
                Monitor.PulseAll(SyncRoot);
            }
        }

        public T Dequeue()
        {
            return Dequeue(-1);
        }
        
        /// <summary>
        /// The timeout is cut to whole milliseconds.
        /// </summary>
        public T Dequeue(TimeSpan timeout)
        {
            return Dequeue((int)timeout.TotalMilliseconds);
        }

        /// <summary>
        /// A timeout of -1 waits without limit. The timeout restarts on every wake-up that still
        /// finds the queue empty, and a wait that runs out throws InvalidOperationException. For
        /// example, after StopAdding with two items queued, two readers get them, and the third
        /// closes the queue and throws the end exception.
        /// </summary>
        public T Dequeue(int timeout)
        {
            lock (SyncRoot)
            {
                while (m_open && m_queue.Count == 0 && m_canAdd)
                {
                    if (!Monitor.Wait(SyncRoot, timeout))
                    {
                        throw new InvalidOperationException("Timeout");
                    }
                }

                if (m_open)
                {
                    if (m_queue.Count > 0)
                        return m_queue.Dequeue();
                    else
                    {
                        Close();
                        throw new ExceptionBlockingQueueEnd();
                    }
                }
                else if (!m_canAdd)
                    // Closed by a reader that met the end: every later reader meets it too.
                    throw new ExceptionBlockingQueueEnd();
                else
                    throw new InvalidOperationException("Queue Closed");
            }
        }

        public void Enqueue(T obj)
        {
            lock (SyncRoot)
            {
                // Once adding has stopped, an item is refused with the end-of-queue exception.
                if (!m_canAdd)
                    throw new ExceptionBlockingQueueEnd();
                m_queue.Enqueue(obj);
                // Pulse wakes one waiting reader for the one new item.
                Monitor.Pulse(SyncRoot);
            }
        }

        /// <summary>
        /// Open does not undo StopAdding. After the end has been met, a reopened empty queue closes
        /// again and throws the end exception on the next Dequeue.
        /// </summary>
        public void Open()
        {
            lock (SyncRoot)
            {
                m_open = true;
            }
        }

        /// <summary>
        /// PulseAll wakes every waiting reader so that each one sees the end.
        /// </summary>
        public void StopAdding()
        {
            lock (SyncRoot)
            {
                m_canAdd = false;
                Monitor.PulseAll(SyncRoot);
            }
        }

        public class ExceptionBlockingQueueEnd : Exception
        {
            public ExceptionBlockingQueueEnd() : base()
            {
            }
        }
    }
}
