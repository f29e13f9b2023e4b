/*
 * Exception for serial-link failures; it either wraps another exception under that exception's own
 * message or carries plain text.
 */
using System;

namespace RS232CommuicationProviders
{
    public class RS232CommunicationProviderException : Exception
    {
        public RS232CommunicationProviderException(Exception exc)
            : base(exc.Message, exc)
        { }

        public RS232CommunicationProviderException(String message)
            : base(message)
        { }
    }
}
