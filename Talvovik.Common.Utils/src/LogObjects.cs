using System;
using System.Text;
using Talvovik.Common.Interfaces;

namespace Talvovik.Common.Utils
{
	/// <summary>
	/// Log Wrapper class
	/// </summary>
	class ExceptionLogWrapper : Exception
	{
		/// <summary>
		/// Constructor of ExceptionLogWrapper
		/// </summary>
		/// <param name="message">string message of exception</param>
		/// <param name="innerException">Inner exception</param>
		public ExceptionLogWrapper(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	/// <summary>
	/// Base class for log objects
	/// </summary>
	class BaseLogObject : ILogObject
	{
		/// <summary>
		/// TimeStamp property
		/// </summary>
		public DateTime TimeStamp
		{
			get;
			private set;
		}

		/// <summary>
		/// Constructor of BaseLogObject
		/// </summary>
		public BaseLogObject()
		{
			// Taken at construction on the logging caller's thread, which is the time the consumer
			// later replays.
			TimeStamp = DateTime.Now;
		}
	}

	/// <summary>
	/// Class to capture Exeption logging
	/// </summary>
	class ExceptionLogObject : BaseLogObject
	{
		Exception m_exception;

		/// <summary>
		/// Constructor of the ExceptionLoggerObject Class
		/// </summary>
		/// <param name="exception">Exception to log</param>
		public ExceptionLogObject(Exception exception)
			: base()
		{
			m_exception = exception;
		}

		/// <summary>
		/// Get the castted exception
		/// </summary>
		public Exception Exception
		{
			get
			{
				return m_exception;
			}
		}
	}

	/// <summary>
	/// Class to capture the Logging of messages at one severity level.
	/// </summary>
	class SeverityLogObject : BaseLogObject
	{
		private readonly Logger.Severity m_severity;
		private string m_message;
		private string[] m_args;
		
		/// <summary>
		/// Constructor of the SeverityLogObject
		/// </summary>
		/// <param name="severity">Severity of the object</param>
		/// <param name="message">Message to log</param>
		/// <param name="args">Additional arguments</param>
		public SeverityLogObject(Logger.Severity severity, string message, params string[] args)
			: base()
		{
			m_severity = severity;
			m_message = message;
			// Kept as passed; ToString fails on a null array, so the overloads without args pass
			// an empty array.
			m_args = args;
		}

		/// <summary>
		/// Severity property
		/// </summary>
		public Logger.Severity Severity
		{
			get
			{
				return m_severity;
			}
		}

		/// <summary>
		/// Message property
		/// </summary>
		public string Message
		{
			get
			{
				return m_message;
			}
		}

		/// <summary>
		/// Additional Arguments strings
		/// </summary>
		public string[] Args
		{
			get
			{
				return m_args;
			}
		}

		/// <summary>
		/// To string overload method
		/// </summary>
		/// <returns>log message separated by space</returns>
		public override string ToString()
		{
			// Example: message "A" with args {"x","y"} gives "A x y " followed by a newline, with
			// a trailing space before the newline.
			StringBuilder sbValue = new StringBuilder();
			sbValue.Append(m_message);
			sbValue.Append(" ");
			for (int iLog = 0; iLog < m_args.Length; iLog++)
			{
				sbValue.Append(m_args[iLog]);
				sbValue.Append(" ");
			}

			sbValue.Append(Environment.NewLine);

			return sbValue.ToString();
		}
	}
}
