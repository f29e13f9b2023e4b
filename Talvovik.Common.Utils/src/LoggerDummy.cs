/*
 * Writes log entries to the console instead of a file. Every Log overload ends in the
 * three-argument one, which prints the severity name and the message as "Severity = message;" and
 * ignores any format arguments.
 */
using System;

namespace Talvovik.Common.Utils
{
    class LoggerDummy : ILog
    {
        #region ILog Members

        public void Log(Logger.Severity severity, string message)
        {
            this.Log(severity, message, new string[0]);
        }

        public string LogFilename
        {
            get { return ""; }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        public void Dispose()
        {
        }
        #endregion

        #region ILog Members

        /// <summary>
        /// Only the exception's Message is written, at Error severity; its type, inner exceptions
        /// and stack trace are dropped.
        /// </summary>
        public void Log(Exception exc)
        {
             this.Log(Logger.Severity.Error, exc.Message);
        }
        public void Log(Logger.Severity severity, string message, params string[] args)
        {
            Console.Write(string.Format("{0} = {1};\n", severity.ToString(), message ));    
        }

        #endregion
   }
}
