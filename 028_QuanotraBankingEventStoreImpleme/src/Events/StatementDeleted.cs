using Quanotra.Banking.EventStore.Events;
using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    /// <summary>
    /// An event of type "StatementDeleted" sent when statement was deleted.
    /// </summary>
    internal class StatementDeleted : DomainEvent, IStatementDeleted
    {
        /// <summary>
        /// The statement is identified by a string rather than a Guid, and the value is stored
        /// without checks.
        /// </summary>
        public StatementDeleted(Guid id, DateTime creationDate, int version, string statementId)
            : base(id, "StatementDeleted", creationDate, version)
        {
            this.StatementId = statementId;
        }

        public string StatementId { get; }
    }
}
