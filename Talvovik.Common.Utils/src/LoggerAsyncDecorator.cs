using System;
using Talvovik.Common.Interfaces;

namespace Talvovik.Common.Utils
{
	/// <summary>
	/// Logger decorator to make an asyncronous input logging
	/// </summary>
	public class LoggerAsyncDecorator : SimpleProducerConsumerProvider<ILogObject>, ILogger
	{
		/// <summary>
		/// Only this wrapped logger writes to the file; callers enqueue through this class and the
		/// consumer thread replays each entry into it.
		/// </summary>
		readonly ILogger m_decoratedLogger;
		bool m_closed;

		/// <summary>
		/// Constructor of the decorated Logger
		/// </summary>
		/// <param name="decoratedLogger">logger Logger object to be decorate</param>
		public LoggerAsyncDecorator(ILogger decoratedLogger)
		{
			m_decoratedLogger = decoratedLogger;
			m_closed = false;
		}

		/// <summary>
		/// Method that the producer consumer provider uses for writing parameter
		/// </summary>
		/// <param name="logobject">Log object to be written</param>
		protected override void ProcessProducedObjects(ILogObject logobject)
		{
			// Taken on the consumer thread, so a write cannot run while Close holds the same lock
			// to dispose the wrapped logger.
			lock (SyncRoot)
			{
				// Do not write if file closed: Object inside the queued by the produced-consumer pattern
				if (!m_closed)
				{
					// Replays the time the entry was created, so the file shows enqueue time
					// rather than the later write time.
					m_decoratedLogger.LoggerTimeStamp = logobject.TimeStamp;

					if (logobject is SeverityLogObject)
					{
						SeverityLogObject severityObject = (SeverityLogObject)logobject;
						m_decoratedLogger.Log(severityObject.Severity, severityObject.Message, severityObject.Args);
					}

					if (logobject is ExceptionLogObject)
					{
						ExceptionLogObject exceptiontObject = (ExceptionLogObject)logobject;
						m_decoratedLogger.Log(exceptiontObject.Exception);
					}
				}
			}		
		}

		/// <summary>
		/// Method that provides funtionality of logging information
		/// </summary>
		/// <param name="severity">Severity of log messages</param>
		/// <param name="message">Message of logging</param>
		public void Log(Logger.Severity severity, string message)
		{
			Log(severity, message, new string[] { });
		}

		/// <summary>
		/// Method to log exceptions
		/// </summary>
		/// <param name="exc">Exception to be logged</param>
		public void Log(Exception exc)
		{
			// Holding SyncRoot while enqueuing keeps one hand-off at a time, because the single
			// shared slot in the base class would be overwritten by a second caller.
			lock (SyncRoot)
			{
				if (exc == null)
				{
					throw new ArgumentNullException("exc", "Error logging with null exception.");
				}

				ILogObject ExcObject = new ExceptionLogObject(exc);
				SetLogObjectInQueue(ExcObject);
			}
		}

		/// <summary>
		/// Method to log messages of a severity level and with additional info
		/// </summary>
		/// <param name="severity">Severity of log messages</param>
		/// <param name="message">Message of logging</param>
		/// <param name="args">Optional arguments to be added to the message</param>
		public void Log(Logger.Severity severity, string message, params string[] args)
		{
			lock (SyncRoot)
			{
				ILogObject logObject = new SeverityLogObject(severity, message, args);
				SetLogObjectInQueue(logObject);
			}
		}

		/// <summary>
		/// Set a object inside the queue
		/// </summary>
		/// <param name="logObject">logObject Log message</param>
		private void SetLogObjectInQueue(ILogObject logObject)
		{
			if (m_closed)
			{
				return;
			}

			// This overwrites the wrapped logger's timestamp on the caller's thread, while the
			// consumer may set it at the same time for an older entry.
			LoggerTimeStamp = DateTime.Now;
			SetObjectForQueue(logObject);
		}

		/// <summary>
		/// Returns the filename of the log file
		/// </summary>
		public string LogFilename
		{
			get
			{
				return m_decoratedLogger.LogFilename;
			}
		}

		/// <summary>
		/// Return the timestamp of the message
		/// </summary>
		public DateTime LoggerTimeStamp
		{
			get
			{
				return m_decoratedLogger.LoggerTimeStamp;
			}
			set
			{
				m_decoratedLogger.LoggerTimeStamp = value;
			}
		}

		/// <summary>
		/// Method to open a log file
		/// </summary>
		/// <param name="filename">Name of the log file</param>
		public void Open(string filename)
		{
			m_decoratedLogger.Open(filename);
			m_closed = false;

			// Setting StartWait starts the producer and consumer threads only on the first call;
			// after that the setter returns early.
			StartWait = true;
		}

		/// <summary>
		/// Close the log file
		/// </summary>
		public void Close()
		{
			// This summary goes straight to the wrapped logger and bypasses the queue, so it never
			// counts toward these totals.
			string logMessage = ConsumedObjectsCount.ToString() + " from " + ProducedObjectsCount.ToString() 
				+ " were written";
			m_decoratedLogger.Log(Logger.Severity.Info, logMessage);
			
			// Once m_closed is set, entries still in the queue are dropped by
			// ProcessProducedObjects instead of being written to a disposed logger.
			lock (SyncRoot)
			{
				m_closed = true;
				m_decoratedLogger.Dispose();
			}
			
			ResetLoggedObjectsCountInRunners();
		}

		/// <summary>
		/// Reset logged objects counter
		/// </summary>
		private void ResetLoggedObjectsCountInRunners()
		{
			ResetObjectsCount();
		}

		/// <summary>
		/// Flush the decorated logger
		/// </summary>
		public void Flush()
		{
			m_decoratedLogger.Flush();
		}


		/// <summary>
		/// Disposable provider method
		/// </summary>
		public override void Dispose()
		{
			// The threads are stopped and drained before Close, so the final counts cover every
			// entry that was consumed.
			base.Dispose();
			Close();
		}
	}
}
