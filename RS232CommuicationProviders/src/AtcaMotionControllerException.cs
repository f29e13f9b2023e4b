/*
 * Exception raised when a requested stage position converts to a step count outside that stage's
 * limits.
 */
using System;

namespace RS232CommuicationProviders
{
    public class AtcaMotionControllerException : Exception
    {
        public AtcaMotionControllerException(string message) : base(message)
        {

        }
    }
}
