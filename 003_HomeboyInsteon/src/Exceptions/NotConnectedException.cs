/*
 * Thrown by the service request helpers when the API answers 404 Not Found; the message is fixed
 * and an inner exception is optional.
 */
using System;

namespace Homeboy.Insteon.Exceptions
{
    public class NotConnectedException : Exception
    {
        public NotConnectedException(Exception innerException) : base("Unable to connect to API.", innerException)
        {
        }

        public NotConnectedException() : base("Unable to connect to API.")
        {
        }
    }
}
