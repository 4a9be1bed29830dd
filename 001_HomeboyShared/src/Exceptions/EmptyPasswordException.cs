/*
 * Exception type whose only constructor passes the fixed password message below to Exception.
 */
using System;

namespace Homeboy.Shared.Exceptions
{
    public class EmptyPasswordException : Exception
    {
        private static readonly string message = "Invalid user password.";

        public EmptyPasswordException() : base(EmptyPasswordException.message) { }
    }
}
