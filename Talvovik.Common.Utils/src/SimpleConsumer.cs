using System.Collections.Generic;
using System.Threading;

namespace Talvovik.Common.Utils
{
	/// <summary>
	/// Simple Consumer Class
	/// </summary>
	/// <typeparam name="T">Objects to Dequeue</typeparam>
	public class SimpleConsumer<T> : IThreadRunner
	{	
		/// <summary>
		/// Dequeue is expected to block while the queue is empty and to throw
		/// ExceptionBlockingQueueEnd once adding has stopped and the queue is drained.
		/// </summary>
		readonly BlockingQueue<T> m_queue;
		readonly ManualResetEvent m_dequeued;
		readonly ProducedObjectsProcessor<T> m_producedObjectsProcessor;
		
		/// <summary>
		/// Counted before processing, so an item whose processor throws is still counted as
		/// consumed.
		/// </summary>
		int m_objectsDequeued = 0;
		bool m_open = true;

		/// <summary>
		/// Constructor base of the simple consumer class
		/// </summary>
		/// <param name="queue">Queue between producer/consumer classes</param>
		/// <param name="dequeued">Manual reset event to check that a object has been consumed</param>
		/// <param name="producedObjectsProcessor">Function to process the dequeued object</param>
		public SimpleConsumer(BlockingQueue<T> queue, ManualResetEvent dequeued, ProducedObjectsProcessor<T> producedObjectsProcessor)
		{
			m_queue = queue;
			m_dequeued = dequeued;
			m_producedObjectsProcessor = producedObjectsProcessor;
		}


		#region IThreadRunner Members

		/// <summary>
		/// Objects dequeued counter that are dequeued for the producedObjectsProcessor
		/// </summary>
		public int RunObjects
		{
			get
			{
				return m_objectsDequeued;
			}
			set
			{
				m_objectsDequeued = value;
			}
		}

		/// <summary>
		/// Run method that dequeues the objects queued by the producer objects
		/// and write it depending by the ProcessedProduced method.
		/// If the object dequeued is the last object for processing and the end
		/// of the queue, the method activates the m_dequeued (ManualResetEvent)
		/// to ensures the last object processed.
		/// </summary>
		/// <param name="data">Data to create the Producer consumer thread</param>
		public void Run(object data)
		{
			while (m_open)
			{
				try
				{
					T objectToProcess = m_queue.Dequeue();
					++m_objectsDequeued;

					m_producedObjectsProcessor(objectToProcess);
					
					// m_open only turns false through Stop, so this signals that the item in
					// flight finished after a stop was requested.
					if (!m_open)
					{
						m_dequeued.Set();
					}
				}
				catch (BlockingQueue<T>.ExceptionBlockingQueueEnd)
				{
					// The end of the queue stops the loop and sets m_dequeued, which lets
					// StopInternal finish waiting.
					Stop();
				}
			}
		}

		/// <summary>
		/// Stop the consumer thread on the pattern
		/// </summary>
		public void Stop()
		{
			m_open = false;		        // stop the Run method
			// A manual reset event stays set, so every later WaitOne returns at once.
			m_dequeued.Set();			// unlock the MRE to take the last item.
		}

		#endregion
	}
}
