/*
 * Thrown by the service request helpers when the API answers 401 Unauthorized; the message is
 * fixed and an inner exception is optional.
 */
using System;

namespace Homeboy.Insteon.Exceptions
{
    public class NotAuthenticatedException : Exception
    {
        public NotAuthenticatedException(Exception innerException) : base("User is not authenticated.", innerException)
        {
        }

        public NotAuthenticatedException() : base("User is not authenticated.")
        {
        }
    }
}
