/*
 * Immutable record that links a banking service of a given ServiceType to a bank account and a
 * contract by their Guids. The constructor stores all four values unchecked, and nothing can
 * change them afterwards.
 */
using System;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Model.Implementation.Account
{
    internal class BankingService : IBankingService
    {
        public BankingService(Guid identification, Guid bankAccountId, ServiceType service, Guid contractId)
        {
            this.Identification = identification;
            this.BankAccountId = bankAccountId;
            this.Service = service;
            this.ContractId = contractId;
        }

        public Guid Identification { get; }
        public Guid BankAccountId { get; }
        public ServiceType Service { get; }
        public Guid ContractId { get; }
    }
}
