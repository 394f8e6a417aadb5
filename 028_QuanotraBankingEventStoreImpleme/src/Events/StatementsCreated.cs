using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Statement;
using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    /// <summary>
    /// An event of type "StatementsCreated" sent when statements were created.
    /// </summary>
    internal class StatementsCreated : DomainEvent, IStatementsCreated
    {
        /// <summary>
        /// Several statement reports travel in one event; the array is stored by reference, so
        /// changes to its elements remain visible here.
        /// </summary>
        public StatementsCreated(Guid id, DateTime creationDate, int version, IStatementReport[] reports)
            : base(id, "StatementsCreated", creationDate, version)
        {
            this.Reports = reports;
        }

        public IStatementReport[] Reports { get; }
    }
}
