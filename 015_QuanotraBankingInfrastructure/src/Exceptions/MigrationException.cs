using System;

namespace Quanotra.Banking.Infrastructure.Exceptions
{
    // Exception specific for the database migration service
    public class MigrationException : Exception
    {
        /// <summary>
        /// The cause defaults to null, so one constructor covers both a plain message and a wrapped
        /// underlying exception.
        /// </summary>
        public MigrationException(string message, Exception innerException = null) : base(message, innerException)
        {

        }

    }
}
