/*
 * Exception type whose only constructor passes the fixed user-email message below to Exception.
 */
using System;

namespace Homeboy.Shared.Exceptions
{
    public class EmptyUsernameException : Exception
    {
        private static readonly string message = "Invalid user email address.";

        public EmptyUsernameException() : base(EmptyUsernameException.message) { }
    }
}
