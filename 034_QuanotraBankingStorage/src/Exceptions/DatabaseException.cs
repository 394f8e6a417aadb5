/*
 * Exception carrying a message and optional inner cause; LiteDbExtensions wraps caught errors in
 * it.
 */
namespace Quanotra.Banking.Storage.Exceptions
{
    public class DatabaseException : System.Exception
    {
        public DatabaseException(string message, System.Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
