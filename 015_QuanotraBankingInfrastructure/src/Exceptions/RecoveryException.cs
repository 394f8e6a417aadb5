using System;

namespace Quanotra.Banking.Infrastructure.Exceptions
{
    // Exception specific for the recovery service
    public class RecoveryException : Exception
    {
        /// <summary>
        /// Passing null for the cause leaves InnerException null; otherwise the original error is
        /// preserved.
        /// </summary>
        public RecoveryException(string message, Exception innerException = null) : base(message, innerException)
        {

        }

    }
}
