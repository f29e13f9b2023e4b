/*
 * Builds a multi-line text report of an exception: its source, its message, then its stack trace.
 * When an inner exception is set, its message and stack trace are added as well, but deeper inner
 * exceptions are not included.
 */
using System;
using System.Text;

namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Static class for creating full scale description of Talvovik defined exception.
    /// </summary>
    public class TalvovikExceptionUtils
    {
        public static string CreateExceptionDescription(Exception exception)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(exception.Source);

            // AppendLine adds its own line break after the embedded \r\n sequences, so the
            // sections are separated by blank lines.
            sb.AppendLine("\r\n\r\nException message:\r\n   ");
            sb.AppendLine(exception.Message);

            if (exception.InnerException != null)
                sb.AppendLine("\r\n   " + exception.InnerException.Message);

            sb.AppendLine("\r\n\r\nStack trace:\r\n");
            sb.AppendLine(exception.StackTrace);

            if (exception.InnerException != null)
            {
                sb.AppendLine("\r\n\r\nInnerException stack trace:\r\n");
                sb.AppendLine(exception.InnerException.StackTrace);
            }

            return sb.ToString();
        }
    }
}
