/*
 * Domain event carrying a batch of IStatementReport objects in one array, stored by reference,
 * with the base fields passed to DomainEvent under the name "StatementReportsCreated".
 */
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Statement;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class StatementReportsCreated : DomainEvent, IStatementReportsCreated
    {
        public const int SupportedVersion = 1;

        public StatementReportsCreated(Guid id, DateTime creationDate, int version, IStatementReport[] reports)
             : base(id, "StatementReportsCreated", creationDate, version)
        {
            this.Reports = reports;
        }

        public IStatementReport[] Reports { get; }
    }
}
