/*
 * Has the same three fields as IBankingServiceCreated: a bank account Guid, a contract Guid and a
 * service type.
 */
using System;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.EventStore.Events
{
    public interface IBankingServiceDeleted : IDomainEvent
    {
        Guid BankAccountId { get; }
        Guid ContractId { get; }
        ServiceType Service { get; }
    }
}
