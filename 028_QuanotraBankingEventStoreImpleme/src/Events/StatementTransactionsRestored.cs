/*
 * Serializable, immutable event listing restored statement transactions as string pairs, with the
 * type name derived from the class name.
 */
using System;

using Quanotra.Banking.EventStore.Events;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    [Serializable]
    class StatementTransactionsRestored : DomainEvent, IStatementTransactionsRestored
    {
        public const int SupportedVersion = 1;

        public StatementTransactionsRestored(Guid id, DateTime creationDate, int version, Tuple<string,string>[] transactionIds)
            : base(id, typeof(StatementTransactionsRestored).Name, creationDate, version)
        {
            // The caller's array is kept rather than copied, so later edits to it show through.
            this.TransactionIds = transactionIds;
        }

        public Tuple<string, string>[] TransactionIds { get; }
    }
}
