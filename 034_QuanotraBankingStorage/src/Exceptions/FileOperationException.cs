/*
 * Exception type that passes a message and an optional inner exception straight to
 * System.Exception.
 */
namespace Quanotra.Banking.Storage.Exceptions
{
    public class FileOperationException : System.Exception
    {
        public FileOperationException(string message, System.Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
