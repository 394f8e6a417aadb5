/*
 * Declares two statement domain events: an array of created reports, and a single deletion
 * identified by its statement id.
 */
using Quanotra.Banking.Model.Statement;

namespace Quanotra.Banking.EventStore.Events
{
    public interface IStatementsCreated : IDomainEvent
    {
        IStatementReport[] Reports { get; }
    }

    public interface IStatementDeleted : IDomainEvent
    {
        string StatementId { get; }
    }
}
