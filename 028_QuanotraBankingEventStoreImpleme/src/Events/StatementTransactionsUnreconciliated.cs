/*
 * Serializable, immutable event listing statement transactions marked unreconciliated, each as a
 * pair of strings. Its type name comes from the class name.
 */
using System;

using Quanotra.Banking.EventStore.Events;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    [Serializable]
    class StatementTransactionsUnreconciliated : DomainEvent, IStatementTransactionsUnreconciliated
    {
        public const int SupportedVersion = 1;

        public StatementTransactionsUnreconciliated(Guid id, DateTime creationDate, int version, Tuple<string,string>[] transactionIds)
            : base(id, typeof(StatementTransactionsUnreconciliated).Name, creationDate, version)
        {
            // The array is neither copied nor checked, so a null value is stored as given.
            this.TransactionIds = transactionIds;
        }

        public Tuple<string, string>[] TransactionIds { get; }

    }
}
