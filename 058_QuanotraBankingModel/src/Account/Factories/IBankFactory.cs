using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Payment;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Account.Factories
{
    /// <summary>
    /// The interface for bank factory
    /// </summary>
    public interface IBankFactory : IJsonSerializable<IBank>
    {
        /// <summary>
        /// Create a new bank from all information receive from eam
        /// </summary>
        /// <param name="identification"></param>
        /// <param name="version"></param>
        /// <param name="revision"></param>
        /// <param name="institution"></param>
        /// <param name="availableContracts"></param>
        /// <param name="ebicsServers"></param>
        /// <param name="clxServers"></param>
        /// <param name="eBankingPlatform"></param>
        /// <returns></returns>
        IBank Create(Guid identification, int version, int revision, IFinancialInstitution institution, IEnumerable<ContractType> availableContracts, IEnumerable<IEbicsServer> ebicsServers = null, IEnumerable<IClxServer> clxServers = null, IEBankingPlatform eBankingPlatform = null);

        /// <summary>
        /// Creates CLX API versions.
        /// </summary>
        IClxApiVersions CreateCustomVersions(string assetsAccounts, string contractContract, string contractPerson, string paymentPain);
    }
}
