/*
 * Event contract that links a bank account Guid and a contract Guid through one service type
 * value.
 */
using System;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.EventStore.Events
{
    public interface IBankingServiceCreated : IDomainEvent
    {
        Guid BankAccountId { get; }
        Guid ContractId { get; }
        ServiceType Service { get; }
    }
}
