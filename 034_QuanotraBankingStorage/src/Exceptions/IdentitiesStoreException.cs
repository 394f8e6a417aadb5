/*
 * Exception with a required message and an optional inner exception, both handed unchanged to
 * System.Exception.
 */
namespace Quanotra.Banking.Storage.Exceptions
{
    public class IdentitiesStoreException : System.Exception
    {
        public IdentitiesStoreException(string message, System.Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
