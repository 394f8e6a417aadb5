/*
 * Links a bank account Guid, a contract Guid and a ServiceType value, tagged
 * BankingServiceCreated. The three values are stored exactly as given, with no check that either
 * Guid is non-empty.
 */
using System;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class BankingServiceCreated : DomainEvent, IBankingServiceCreated
    {
        public BankingServiceCreated(Guid id, DateTime creationDate, int version, Guid bankAccountId, Guid contractId, ServiceType service)
            : base(id, "BankingServiceCreated", creationDate, version)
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
