/*
 * Links a bank account Guid, a contract Guid and a ServiceType value, tagged
 * BankingServiceDeleted. It has the same three fields as BankingServiceCreated and stores them
 * without any check.
 */
using System;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class BankingServiceDeleted : DomainEvent, IBankingServiceDeleted
    {
        public BankingServiceDeleted(Guid id, DateTime creationDate, int version, Guid bankAccountId, Guid contractId, ServiceType service)
            : base(id, "BankingServiceDeleted", creationDate, version)
        {
            BankAccountId = bankAccountId;
            ContractId = contractId;
            Service = service;
        }

        public Guid BankAccountId { get; }

        public Guid ContractId { get; }

        public ServiceType Service { get; }

        public const int SupportedVersion = 1;
    }
}
