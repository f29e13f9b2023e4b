using System;

namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Carries the error of an ErrorOccured event.
    /// </summary>
    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(IError error)
        {
            Error = error;
        }

        public IError Error { get; private set; }
    }
}
