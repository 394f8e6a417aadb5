/*
 * Creates BankingService objects that link a service type to a bank account and a contract by
 * their Guids.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;

using System;

namespace Quanotra.Banking.Model.Implementation.Account.Factories
{
    internal class BankingServiceFactory : Factory<IBankingService, BankingService>, IBankingServiceFactory
    {
        /// <summary>
        /// Passes all four values on as given and looks up none of the Guids.
        /// </summary>
        public IBankingService Create(Guid identification, Guid bankAccountId, ServiceType service, Guid contractId)
        {
            return new BankingService(identification, bankAccountId, service, contractId);
        }
    }
}
