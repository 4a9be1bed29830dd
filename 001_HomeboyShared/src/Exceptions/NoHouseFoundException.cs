/*
 * Exception type with only a parameterless constructor, so Exception's default message applies.
 */
using System;

namespace Homeboy.Shared.Exceptions
{
  public class NoHouseFoundException : System.Exception
  {
    public NoHouseFoundException() {}
  }
}
