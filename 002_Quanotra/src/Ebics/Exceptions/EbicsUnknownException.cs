/*
 * Exception carrying a message and an optional inner exception, which defaults to null.
 */
namespace Quanotra.Ebics.Exceptions
{
  using System;

  public class EbicsUnknownException : Exception
  {
    public EbicsUnknownException(string message, Exception innerException = null) : base(message, innerException)
    {
    }
  }
}
