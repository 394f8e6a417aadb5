/*
 * Exception that forwards its message and optional inner exception, defaulting to null, to
 * System.Exception.
 */
namespace Quanotra.Banking.Storage.Exceptions
{
    public class StandardErrorException : System.Exception
    {
        public StandardErrorException(string message, System.Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
