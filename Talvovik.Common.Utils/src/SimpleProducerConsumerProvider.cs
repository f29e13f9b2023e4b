using System;
using System.Collections.Generic;
using System.Threading;

namespace Talvovik.Common.Utils
{
	/// <summary>
	/// Simple Provider Class To implement the Producer/Consumer Pattern
	/// </summary>
	/// <typeparam name="T">Object to Queue between the Producer and the Consumer</typeparam>
	public abstract class SimpleProducerConsumerProvider<T> : IDisposable
	{
		readonly AutoResetEvent m_objectReady;
		readonly AutoResetEvent m_objectEnqueued;
		readonly ManualResetEvent m_objectDequeued;

		/// <summary>
		/// Created on the first StartWait set rather than in the constructor, so the virtual
		/// ProcessProducedObjects is not bound before a subclass is built.
		/// </summary>
		Thread m_producerThread;
		Thread m_consumerThread;

		SimpleProducer<T> m_objectProducer;
		SimpleConsumer<T> m_objectConsumer;

		readonly object m_syncObject = new object();
		protected readonly BlockingQueue<T> m_queue;
		/// <summary>
		/// A single hand-off slot between the caller and the producer thread; callers must
		/// serialize, as LoggerAsyncDecorator does with SyncRoot.
		/// </summary>
		T m_objectToQueue;

        bool m_startWait;
        bool m_initialized = false;
		

		/// <summary>
		/// Provider Constructor
		/// </summary>
		public SimpleProducerConsumerProvider()
		{
			m_queue = new BlockingQueue<T>();
			m_objectReady = new AutoResetEvent(false);
			m_objectEnqueued = new AutoResetEvent(false);
			m_objectDequeued = new ManualResetEvent(false);
		}

		protected bool ProviderInitialized
		{
			get { return m_initialized;  }
		}

		/// <summary>
		/// Initialize the provider
		/// </summary>
		private void InitProducerConsumerProvider()
		{
			m_objectProducer = new SimpleProducer<T>(m_queue, m_objectReady,
				m_objectEnqueued, GetObjectToQueue);
			m_objectConsumer = new SimpleConsumer<T>(m_queue, m_objectDequeued,
				ProcessProducedObjects);

			m_producerThread = new Thread(m_objectProducer.Run);
			m_consumerThread = new Thread(m_objectConsumer.Run);

            m_initialized = true;
		}
        

		/// <summary>
		/// Synchronization object
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return m_syncObject;
			}
		}

		/// <summary>
		/// Start the execution of the producer/consumer model
		/// the input parameter is called from the method Openfile
		/// of the decorated object (3dLogger), when is executed
		/// all threads of the patter are created and executed, and
		/// the SimpleConsumerProducer is ready to queue object.
		/// </summary>
		/// <remarks>
		/// This method is for future implementations. If another logger made
		/// decorations of the class, this method would be used for start the
		/// Producer/Consumer after assignation of the decorated object.
		/// </remarks>
		public virtual bool StartWait
		{
			get
			{
				return m_startWait;
			}
			set
			{
                // Builds the producer, consumer and threads once; later sets reuse them.
                if (!ProviderInitialized)
                {
                    InitProducerConsumerProvider();
                }

                if (!m_initialized)
                {
                    throw new Exception("Producer was not initialized");
                }

                // A Thread can be started only once, so repeated sets must return here; a set of
                // false leaves the threads unstarted until a set of true.
                if (m_startWait)
                {
                    return;
                }

                m_startWait = value;

				if (m_startWait)
				{
					m_producerThread.Start();
					m_consumerThread.Start();
				}
			}
		}

		/// <summary>
		/// Method of the SimpleQueualer to get the object
		/// for queueing its independendent from the content
		/// of the object.
		/// </summary>
		/// <returns>Return the object to be queued</returns>
		private T GetObjectToQueue()
		{
			return m_objectToQueue;
		}

		/// <summary>
		/// Reset both producer and consumer objects counter,
		/// this method must be called when the logger is closed.
		/// </summary>
		protected void ResetObjectsCount()
		{
			// Throws NullReferenceException if StartWait was never set, because the producer and
			// consumer are created there.
			m_objectConsumer.RunObjects = 0;
			m_objectProducer.RunObjects = 0;
		}

		/// <summary>
		/// Number of logobjects produced from the message queue
		/// </summary>
		protected int ProducedObjectsCount
		{
			get
			{
				return m_objectProducer.RunObjects;
			}
		}

		/// <summary>
		/// Number of logobjects consumed from the message queue
		/// </summary>
		protected int ConsumedObjectsCount
		{
			get
			{
				return m_objectConsumer.RunObjects;
			}
		}

		/// <summary>
		/// Set the object to be queued
		/// </summary>
		/// <param name="objectToQueue">isObject to be queued</param>
		protected void SetObjectForQueue(T objectToQueue)
		{
			// The caller blocks until the producer has enqueued this item, so it cannot overwrite
			// the slot too early.
			m_objectToQueue = objectToQueue;

			m_objectReady.Set();
			m_objectEnqueued.WaitOne();
		}

		public virtual void Dispose()
		{
			// Threads that never started have nothing to stop.
			if (m_startWait)
				StopInternal();
			m_objectDequeued.Close();
			m_objectReady.Close();
			m_objectEnqueued.Close();
		}

		/// <summary>
		/// Stop the producer consumer pattern
		/// </summary>
		protected void StopInternal()
		{
			// Stops adding first, so the producer's forced extra pass fails with
			// ExceptionBlockingQueueEnd instead of enqueuing the stale slot again.
			m_queue.StopAdding();
			m_objectProducer.Stop();

			// Both threads have exited before this wait, and the consumer set m_dequeued on its
			// way out.
			m_producerThread.Join();
			m_consumerThread.Join();

			m_objectDequeued.WaitOne();				// last object processed.
		}

		#region abstract method
		/// <summary>
		/// Abstract method that the classes would call from the provider for the logging
		/// of the messages inside the queue.
		/// </summary>
		/// <param name="producedObject">Object of the logging </param>
		protected abstract void ProcessProducedObjects(T producedObject);

		#endregion abstract method
	}	
}
