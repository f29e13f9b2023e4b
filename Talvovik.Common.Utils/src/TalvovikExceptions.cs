/*
 * Defines the exception types used across the library. ExceptionBase carries a user-facing message
 * next to the log message that Exception.Message returns. TroubleShootException, FatalException
 * and WarningException build on ExceptionBase, while OutOfToleranceException and
 * AggregateExceptionTalvovik derive straight from Exception. AggregateExceptionTalvovik appends
 * the text of each exception it holds to its own ToString.
 */
using System;

namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Talvovik base exception - adding the possibility to the user to add a message for the user besides the System.Exception message which is
    /// for programmer use.
    /// </summary>
    public class ExceptionBase : Exception
    {
        public string UserMassage { get; set; }

        /// <summary>
        /// userMessage is kept only in UserMassage and Message returns logMessage.
        /// ExceptionHandler.HandleException sends any ExceptionBase to HandleUserDefinedException
        /// instead of ProcessUnhandledException, so it never reaches the Environment.Exit call
        /// there.
        /// </summary>
        public ExceptionBase(string userMessage, string logMessage)
            : base(logMessage)
        {
            this.UserMassage = userMessage;
        }

        /// <summary>
        /// With a single message, the user message and the log message are the same text.
        /// </summary>
        public ExceptionBase(string message)
            : base(message)
        {

            this.UserMassage = message;
        }

        public ExceptionBase(string userMessage, string logMessage, Exception innerException)
            : base(logMessage,innerException)
        {
            this.UserMassage = userMessage;
        }
    }


    /// <summary>
    /// The number of errors crossed the specified tolerance while trying to find a solution.
    /// </summary>
    public class OutOfToleranceException : Exception
    {
        public OutOfToleranceException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Troubleshooting exception
    /// </summary>
    public class TroubleShootException : ExceptionBase
    {
        private string m_troubleshootDescription;

        public TroubleShootException(string userMessage, string logMessage, string troubleshootDescription)
            : base(userMessage, logMessage)
        {
            this.m_troubleshootDescription = troubleshootDescription;
        }

        public TroubleShootException(string message, string troubleshootDescription)
            : base(message)
        {
            this.m_troubleshootDescription = troubleshootDescription;
        }

        public TroubleShootException(string userMessage, string logMessage, Exception innerException, string troubleshootDescription)
            : base(userMessage,logMessage,innerException)
        {
            this.m_troubleshootDescription = troubleshootDescription;
        }

        /// <summary>
        /// Trosbleshoot description
        /// </summary>
        public string TroubleshootDescription
        {
            get { return m_troubleshootDescription; }
        }

        /// <summary>
        /// The report is rebuilt on every read. StackTrace is null until the exception has been
        /// thrown, so an instance that was never thrown gives an empty stack trace section.
        /// </summary>
        public string ExceptionDescription
        {
            get
            {
                return TalvovikExceptionUtils.CreateExceptionDescription(this);
            }
        }
    }

    /// <summary>
    /// Fatal exception
    /// </summary>
    public class FatalException : ExceptionBase
    {
        /// <summary>
        /// ActionsScheduler throws this when a manager marked Critical fails. Its scheduling loop
        /// catches it, stops every manager and raises FinishedAll.
        /// </summary>
        public FatalException(string userMessage, string logMessage)
            : base(userMessage, logMessage)
        {
        }

        public FatalException(string message)
            : base(message)
        {
        }

        public FatalException(string userMessage, string logMessage, Exception innerException)
            : base(userMessage,logMessage,innerException)
        {
        }
    }

    /// <summary>
    /// Warning Exception
    /// </summary>
    public class WarningException : ExceptionBase
    {
        public WarningException(string userMessage,string logMessage) : 
            base(userMessage,logMessage)
        {
        }

        public WarningException(string message) : 
            base(message)
        {
        }

        public WarningException(string userMessage, string logMessage, Exception innerException)
            : base(userMessage, logMessage, innerException)
        {
        }
    }

    /// <summary>
    /// Holds a list of exceptions - thrown only while stopping
    /// </summary>
    public class AggregateExceptionTalvovik : Exception
    {
        /// <summary>
        /// The collection is kept as passed and is enumerated again each time ToString runs.
        /// </summary>
        public readonly System.Collections.Generic.IEnumerable<Exception> AggregatedExceptions;

        public AggregateExceptionTalvovik(string message, System.Collections.Generic.IEnumerable<Exception> list)
            : base(message)
        {
            AggregatedExceptions = list;
        }

        /// <summary>
        /// base.ToString() ends without a line break, so "Aggregated list:" follows on the same
        /// line. When the list is null, the text is the same as that of a plain Exception.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder msg = new System.Text.StringBuilder(base.ToString());
            if (AggregatedExceptions != null)
            {
                msg.AppendFormat("Aggregated list:\n");
                foreach (System.Exception exc in AggregatedExceptions)
                {
                    msg.AppendLine(exc.ToString());
                }
                msg.AppendFormat("End of aggregated list:\n");
            }
            return msg.ToString();
        }

    }
}
