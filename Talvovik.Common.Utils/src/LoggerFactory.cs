/*
 * Creates the log directory if needed and opens a new, truncated log file there with the given
 * severity limit. It writes an opening Info line, which is dropped when the limit is above Info.
 * Any exception on the way returns a DummyLogger instead, so callers always get a logger, but its
 * entries then go nowhere.
 */
using System.IO;

namespace Talvovik.Common.Utils
{
    public class LoggerFactory
    {
        public static ILogger GetLogger(string path, string filename)
        {
            return GetLogger(path,filename,Logger.Severity.Debug);
        }
        
        public static ILogger GetLogger(string path, string filename,Logger.Severity severityLimit)
        {
            try
            {
                Directory.CreateDirectory(path);
                var logger = new Logger(severityLimit);
                logger.Open(Path.Combine(path, filename));
                logger.Log(Logger.Severity.Info, "Opening Log File");

                return logger;
            }
            catch 
            {
                return new DummyLogger();
            }
        }
    }
}
