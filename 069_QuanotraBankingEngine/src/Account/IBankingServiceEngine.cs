/*
 * Declares the links between bank accounts and transmission contracts, each link identified by the
 * triple of account Guid, contract Guid and ServiceType. Set, delete and existence checks take the
 * full triple, while lookups start from either side. GetContract returns a nullable Guid for one
 * account and service type.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage.LocalStorage;
using Quanotra.Banking.Model.Account;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Engine.Account
{
    public interface IBankingServiceEngine
    {
        void SetService(IUserConfig config, Guid bankAccountId, Guid contractId, ServiceType serviceType);
        void DeleteService(IUserConfig config, Guid bankAccountId, Guid contractId, ServiceType serviceType);

        IEnumerable<IBankingService> GetAllServices(IUserConfig config);
        bool ServiceExists(IUserConfig config, Guid bankAccountId, Guid contractId, ServiceType serviceType);
        Guid? GetContract(IUserConfig config, Guid accountId, ServiceType serviceType);
        IEnumerable<IBankingService> GetServicesFromBankAccount(IUserConfig config, Guid accountId);
        IEnumerable<IBankingService> GetServicesFromContract(IUserConfig config, Guid contractId);
    }
}
