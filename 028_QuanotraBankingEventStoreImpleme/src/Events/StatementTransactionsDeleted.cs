/*
 * Serializable, immutable event listing deleted statement transactions, each identified by a pair
 * of strings. The array is stored as the same reference the caller passed, not as a copy.
 */
using System;

using Quanotra.Banking.EventStore.Events;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    [Serializable]
    class StatementTransactionsDeleted : DomainEvent, IStatementTransactionsDeleted
    {
        public const int SupportedVersion = 1;

        public StatementTransactionsDeleted(Guid id, DateTime creationDate, int version, Tuple<string,string>[] transactionIds)
            : base(id, typeof(StatementTransactionsDeleted).Name, creationDate, version)
        {
            this.TransactionIds = transactionIds;
        }

        /// <summary>
        /// Only the reference is read-only; the array's elements can still be replaced by anyone
        /// holding it.
        /// </summary>
        public Tuple<string, string>[] TransactionIds { get; }
    }
}
