/*
 * Signals that a user has no Hub 2, with an optional inner exception carrying the underlying
 * cause.
 */
using System;

namespace Homeboy.Insteon.Exceptions
{
    public class NoHub2Exception : Exception
    {
        public NoHub2Exception(Exception innerException) : base("User does not have a Hub 2.", innerException)
        {
        }

        public NoHub2Exception() : base("User does not have a Hub 2.")
        {
        }
    }
}
