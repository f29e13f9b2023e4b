using System;

namespace Talvovik.Common.Utils
{
    /// <summary>
    /// An error with its exception, message and the state it occurred in.
    /// </summary>
    public class Error : IError
    {
        public Error(Exception exception, string message, ErrorState state)
        {
            ErrorException = exception;
            Message = message;
            State = state;
        }

        public Exception ErrorException { get; private set; }

        public string Message { get; private set; }

        public ErrorState State { get; private set; }
    }
}
