/*
 * Exception type built from a message plus an optional inner exception, forwarded directly to the
 * base constructor.
 */
namespace Quanotra.Banking.Storage.Exceptions
{
    public class LocalStorageException : System.Exception
    {
        public LocalStorageException(string message, System.Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
