using System;
using System.IO;
using System.Threading;

namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Talvovik default singleton exception handler
    /// </summary>
    public class ExceptionHandler
    {
        #region Fields
        private static ExceptionHandler ms_instance;//the singleton static strtucture
        private static readonly DateTime ms_initTime = DateTime.Now;

        /// <summary>
        /// Regular logger field. Should be initialized by inherited singleton.
        /// </summary>
        public static ILog Logger;

        /// <summary>
        /// Critical log cannot use the regular logger, so the folder to contain the critical log file needs to be specified. Upon missing critincal log
        /// not only the file cannot be opened, but if some more code is added (after the log is opend) to the WriteCriticalFailure function the Out-Of-Memory
        /// Null Exception is casted.
        /// CRITICAL! When setting this field default string value (string.Empty) must be assigned to string field. Thiws is since the first thing done is saving the 
        /// Exception to the log file, and only then the exception is handled and handling inherited classes, if assigned before loggig, may have the string field 
        /// null (even when assigned to "" expression). This results in log Out-Of-Memory exception !
        /// </summary>
        public static string CriticalLogDir;
        #endregion Fields

        #region Constructor
        #endregion Constructor

        #region Properties
        /// <summary>
        /// The singelton instance
        /// </summary>
        public static ExceptionHandler Instance
        {
            get {
                // The same type lock guards the critical log file write, so creating the instance
                // and writing a crash record never run at the same time.
                lock (typeof(ExceptionHandler))
                {
                    if (ms_instance == null)
                    {
                        // Creates the base handler, whose ProcessUnhandledException always asks
                        // for exit; only a handler that replaces ms_instance can behave
                        // differently.
                        ms_instance = new ExceptionHandler();
                    }
                }
                return ms_instance; 
            }
        }
        #endregion Properties

        #region Event handlers
        /// <summary>
        /// Exception event handler
        /// </summary>
        public void OnThreadException(object sender, ThreadExceptionEventArgs t)
        {
            HandleException(t.Exception, false);
        }
        /// <summary>
        /// Unhandled thread exception
        /// </summary>
        public void OnUnhandledThreadException(object sender, UnhandledExceptionEventArgs e)
        {
            // Non-CLS exception objects are wrapped so every path below receives an Exception.
            Exception thrown;
            if (e.ExceptionObject is Exception)
            {
                thrown = e.ExceptionObject as Exception;
            }
            else
            {
                thrown = new Exception(e.ExceptionObject.ToString());
            }
            HandleException(thrown, e.IsTerminating);
        }

        /// <summary>
        /// General exception handler.
        /// </summary>
        /// <param name="e"></param>
        public void HandleException(Exception e, bool terminating)
        {
            Exception logException;
            // Logging runs before any handling, so the failure is recorded even if the handling
            // code throws or exits the process.
            LogType logged = LogException(e, out logException);
            // Library-defined exceptions are passed to the overridable hook and never end the
            // process here.
            if(e is ExceptionBase)
            {
                HandleUserDefinedException((ExceptionBase)e);
            }
            else
            {
                bool exit;
                ProcessUnhandledException(e, logged, terminating, logException, out exit);

                if (exit)
                {
                    // Exit code 1 ends the process at once; later handlers and finally blocks do
                    // not run.
                    Environment.Exit(1);
                }
            }
        }
        #endregion Event handlers

        #region Protected functions
        /// <summary>
        /// Handler for Talvovik defined exceptions. Used by inherited classes for custom exception handling.
        /// </summary>
        protected virtual void HandleUserDefinedException(ExceptionBase e)
        {
            //empty
        }

        /// <summary>
        /// Called when exception is not one of OPT-WS. Intended to be overridden.
        /// </summary>
        protected virtual void ProcessUnhandledException(Exception e, LogType logType, bool terminating, Exception logException, out bool exit)
        {
            //empty
            exit = true;
        }
        #endregion Protected functions

        #region Logging
        /// <summary>
        /// Returns which logs were written as flags: Regular when the logger worked, Critical when
        /// the crash file was written. Failures from both are chained into logException, for
        /// example a logger failure wrapping a file failure as its inner exception.
        /// </summary>
        private static LogType LogException(Exception originalException, out Exception logException)
        {
            LogType logType = LogType.None;
            logException = null;
            try
            {
                // A null Logger throws here and is caught, so the crash file is still written.
                Logger.Log(originalException);
                logType |= LogType.Regular;
            }
            catch (Exception ex)
            {
                logException = ex;
            }
            // The crash file is written even when the regular log succeeded, so every failure
            // reaches both.
            Exception ex1 = WriteCriticalFailure(originalException);
            if(ex1 != null)
            {
                logException = logException != null ? new Exception(logException.ToString(), ex1) : ex1;
            }
            else
            {
                logType |= LogType.Critical;
            }

            return logType;
        }
        private static Exception WriteCriticalFailure(Exception e)
        {
            Exception ex = null;
            // The name uses the time this type was first used, so one session appends to one file,
            // for example CriticalFailure_2020-01-31 14.05.log. Dots replace colons, which are not
            // allowed in Windows file names.
            string FileTitle = string.Format("CriticalFailure_{0}.log",ms_initTime.ToString("yyyy-MM-dd HH.mm"));
            // With no directory set, the file goes to the current working directory.
            string namepath = string.IsNullOrEmpty(CriticalLogDir) ? FileTitle : Path.Combine(CriticalLogDir, FileTitle);
            lock(typeof(ExceptionHandler))
            {
                try
                {
                    // Append mode creates the file if it is missing and keeps earlier records.
                    using (FileStream fs = new FileStream(namepath, FileMode.Append, FileAccess.Write))
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.WriteLine(string.Format("{0}: {1}", DateTime.Now, e));
                    }
                }
                catch(Exception ex1)
                {
                    // Errors are returned instead of thrown, so the exception handler cannot fail
                    // because of its own logging.
                    ex = ex1;
               }
            }
            return ex;
        }
        #endregion Logging
    }
}
