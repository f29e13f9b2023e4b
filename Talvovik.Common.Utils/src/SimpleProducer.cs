using System.Collections.Generic;
using System.Threading;

namespace Talvovik.Common.Utils
{
	/// <summary>
	/// Simple Producer Class
	/// </summary>
	/// <typeparam name="T">Objects to Queue</typeparam>
	public class SimpleProducer<T> : IThreadRunner
	{
		/// <summary>
		/// Shared with the consumer; this class only enqueues into it.
		/// </summary>
		readonly BlockingQueue<T> m_queue;
		readonly AutoResetEvent m_ready;
		readonly AutoResetEvent m_objectEnqueued;
		readonly ProducedObjectsGetter<T> m_objectGetter;
		
		int m_objectsEnqueued = 0;
		bool m_open = true;

		/// <summary>
		/// Constructor base of the simple producer class
		/// </summary>
		/// <param name="queue">Queue between producer/consumer classes</param>
		/// <param name="ready">Auto reset event to check that the producer is ready</param>
		/// <param name="objectEnqueued">Auto reset event to check that a object has been produced</param>
		/// <param name="getter">Function to get the object for the queue</param>
		public SimpleProducer(BlockingQueue<T> queue, AutoResetEvent ready, AutoResetEvent objectEnqueued, ProducedObjectsGetter<T> getter)
		{
			m_queue = queue;
			m_ready = ready;
			m_objectEnqueued = objectEnqueued;
			m_objectGetter = getter;
		}


		#region IThreadRunner Members

		/// <summary>
		/// Objects enqueued counter
		/// </summary>
		public int RunObjects
		{
			get
			{
				return m_objectsEnqueued;
			}
			set
			{
				m_objectsEnqueued = value;
			}
		}

		/// <summary>
		/// Run the class loop synchronization using the auto reset events
		/// </summary>
		/// <param name="data">Data to create the Producer consumer thread</param>
		public void Run(object data)
		{
			while (m_open)
			{
				try
				{
					// Waits until SetObjectForQueue has filled the shared slot; one signal moves
					// exactly one item.
					m_ready.WaitOne();

					// Reads the provider's single slot, so a new item must not be set until
					// m_objectEnqueued has released the caller.
					T itemToQueue = m_objectGetter();

					m_queue.Enqueue(itemToQueue);
					++m_objectsEnqueued;
					
					// Releases the caller blocked in SetObjectForQueue, which may then reuse the
					// slot.
					m_objectEnqueued.Set();
				}
				catch (BlockingQueue<T>.ExceptionBlockingQueueEnd)
				{
					m_open = false;
				}
			}
		}

		/// <summary>
		/// Stop the producer consumer pattern
		/// </summary>
		public void Stop()
		{
			// A Run loop already waiting on m_ready still runs one more pass after this signal and
			// enqueues whatever is in the slot, unless the queue rejects it.
			m_open = false;			// stop the Run method
			m_ready.Set();			// unlock the event to take the last item.
		}

		#endregion
	}
}
