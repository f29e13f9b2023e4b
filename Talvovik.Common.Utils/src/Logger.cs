/*
 * Writes log entries to a file, to the console or nowhere, behind the ILogger interface. The file
 * logger starts closed. Open or OpenAppend creates the writer, Log drops entries below the
 * severity limit or while closed, and Close writes a last line and shuts the file. Each write of
 * an entry happens under one lock, so entries from different threads do not mix within a line.
 */
using System;
using System.IO;


namespace Talvovik.Common.Utils
{
    public class LoggerException : Exception
    {
        public LoggerException(string message) : base(message)
        {

        }
        public LoggerException(string message, Exception innerException) : base(message, innerException)
        {

        }
    }

    public class Logger : ILogger
    {
        /// <summary>
        /// Ordered from least to most severe; Log keeps an entry when its severity is at least the
        /// limit. Example: a limit of Info keeps Info, Warning and Error, and drops Debug, Verbose
        /// and Config.
        /// </summary>
        public enum Severity
        {
            Debug = 0,
            Verbose,
            Config,
            Info,
            Warning,
            Error
        }

        private string m_filename;
        private StreamWriter m_textWriter;
        Severity m_severityLimit;
        object m_syncRoot = new object();
        FileStream m_fileStream;
        /// <summary>
        /// True until Open or OpenAppend succeeds, and true again after Close. While it is true,
        /// Log drops entries silently.
        /// </summary>
        bool m_closed;

        DateTime m_loggerTimeStamp;

        public Logger() : this(Severity.Debug)
        {
        }

        public Logger(Severity severityLimit)
        {
            m_closed = true;
            m_severityLimit = severityLimit;
        }
        /// <summary>
        /// Closes the file of a logger that was never disposed; Close swallows any exception.
        /// </summary>
        ~Logger()
        {
            Close();
        }

        #region IDisposable Members
        public void Dispose()
        {
            Close();
        }
        #endregion

        #region ILogger Members

        public DateTime LoggerTimeStamp
        {
            get
            {
                return m_loggerTimeStamp;
            }
            set
            {
                m_loggerTimeStamp = value;
            }
        }

        /// <summary>
        /// FileMode.Create truncates an existing file, and FileShare.ReadWrite lets others open the
        /// file meanwhile. Opening a logger that is already open throws LoggerException and keeps
        /// the current file.
        /// </summary>
        public void Open(string filename)
        {
            lock (m_syncRoot)
            {
                if (!m_closed)
                {
                    throw new LoggerException(string.Format("You must close the Logger before open a new one: '{0}'",filename));
                }
                m_filename = filename;
                m_fileStream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);

                m_textWriter = new StreamWriter(m_fileStream);
                // Auto-flush is off, but Log flushes after each entry anyway.
                m_textWriter.AutoFlush = false;

                m_closed = false;
            }
        }

        public void OpenAppend(string filename)
        {
            lock (m_syncRoot)
            {
                if (!m_closed)
                {
                    throw new LoggerException(string.Format("You must close the Logger before open a new one: '{0}'", filename));
                }
                m_filename = filename;
                // Append mode needs write-only access; a missing file is created.
                m_fileStream = new FileStream(filename, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);

                m_textWriter = new StreamWriter(m_fileStream);
                m_textWriter.AutoFlush = false;

                m_closed = false;
            }
        }

        public void Close()
        {
            try
            {
                lock (m_syncRoot)
                {
                    if (!m_closed)
                    {
                        // Written through the normal severity filter, so this last line appears
                        // only when the limit is Debug.
                        Log(Severity.Debug, "Closing Log File.<EOF>");
                        // The flag is set before the writer closes, so later Log calls are dropped
                        // instead of reaching a closed writer.
                        m_closed = true;
                        m_textWriter.Close();
                    }
                }
            }
            catch
            {
                //we must not throw an exception here!!!
                return;
            }
        }
        public void Flush()
        {
            lock(m_syncRoot)
            {
                m_textWriter.Flush();
            }
        }

        private string GetNowString()
        {
            DateTime now = LoggerTimeStamp;
            now = DateTime.Now;

            string nowTime = now.TimeOfDay.ToString();

            // Date plus time of day with its last four characters removed. For example, a time of
            // day of 14:03:07.1234567 becomes 14:03:07.123.
            return now.ToShortDateString() + " " + nowTime.Substring(0, nowTime.Length - 4);
        }

        public void Log(Severity severity, string message)
        {
            Log(severity, message, new string[0]);
        }
        
        public void Log(Severity severity, string message, params string[] args)
        {
            lock (m_syncRoot)
            {
                if (!m_closed && severity >= m_severityLimit) 
                {
                    // Layout: the time and the severity, each in angle brackets, then the message,
                    // all tab-separated, with each arg appended after its own tab.
                    m_textWriter.Write(string.Format("<{0}>\t<{1}>\t{2}", GetNowString(), severity, message));
                    foreach (string s in args)
                    {
                        m_textWriter.Write("\t" + s);
                    }

                    m_textWriter.WriteLine();
                    m_textWriter.Flush();
                }
            }
        }

        /// <summary>
        /// The header line goes through Log and its filter at Error severity. The body follows
        /// under a separate lock, so another thread's entry can fall between them. Only one level
        /// of inner exception is written.
        /// </summary>
        public void Log(Exception exc)
        {
            this.Log(Severity.Error, "Exception occured:", exc.GetType().ToString());

            lock (m_syncRoot)
            {

                m_textWriter.Write("Source:\r\n   ");
                m_textWriter.Write(exc.Source);
                m_textWriter.Write("\r\n\r\nException message:\r\n   ");
                m_textWriter.Write(exc.Message);
                if (null != exc.InnerException)
                {
                    m_textWriter.Write("\r\n   " + exc.InnerException.Message);
                }
                m_textWriter.Write("\r\n\r\nStack trace:\r\n");
                m_textWriter.Write(exc.StackTrace);
                if (null != exc.InnerException)
                {
                    m_textWriter.Write("\r\n\r\nInnerException stack trace:\r\n");
                    m_textWriter.Write(exc.InnerException.StackTrace);
                }
                m_textWriter.WriteLine();
                m_textWriter.Flush();
            }
        }

        #endregion

        #region ILogPolicy Members
        public Severity SeverityLimit
        {
            get 
            {
                return m_severityLimit; 
            }
            set
            {
                lock (m_syncRoot)
                {
                    m_severityLimit = value;
                }
            }
        }

        public bool Closed
        {
            get { return m_closed; }
        }

        public string LogFilename
        {
            get { return m_filename; }
        }
        #endregion
    }

    /// <summary>
    /// Accepts logging calls and writes nothing; its file name is empty.
    /// </summary>
    public class DummyLogger : ILogger
    {

        #region ILogger Members

        public DateTime LoggerTimeStamp
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public void Open(string filename)
        {
            
        }

        public void Close()
        {
            
        }

        public void Flush()
        {
            
        }

        public void Log(Logger.Severity severity, string message)
        {
            
        }

        public void Log(Exception exc)
        {
            
        }

        #endregion

        #region ILogger Members


        public void Log(Logger.Severity severity, string message, params string[] args)
        {
            
        }

        #endregion

        #region ILogPolicy Members

        public string LogFilename
        {
            get { return ""; }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            
        }

        #endregion
    }

    public class ConsoleLogger : ILogger
    {
        #region ILogger Members

        public DateTime LoggerTimeStamp
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public void Open(string filename)
        {
            throw new NotImplementedException();
        }

        public void Close()
        {
            throw new NotImplementedException();
        }

        public void Flush()
        {
            throw new NotImplementedException();
        }

        public void Log(Logger.Severity severity, string message)
        {
            Console.WriteLine(string.Format("{0}: {1}", severity, message));
        }

        public void Log(Exception exc)
        {
            // Writes the exception's ToString text as one Error entry; that text includes the
            // type, message, stack trace and inner exceptions.
            Log(Logger.Severity.Error, exc.ToString());
        }

        #endregion

        #region ILogger Members


        public void Log(Logger.Severity severity, string message, params string[] args)
        {
            // Unlike the file logger, which appends args after tabs, this inserts them into the
            // message as a composite format string. The message needs placeholders such as {0} for
            // the args to appear.
            Log(severity, string.Format(message, args));
        }

        #endregion

        #region ILogPolicy Members

        public string LogFilename
        {
            get { return string.Empty; }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            
        }

        #endregion
    }
}
