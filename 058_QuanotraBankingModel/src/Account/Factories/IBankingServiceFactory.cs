using Quanotra.Banking.Base.Json;
using System;

namespace Quanotra.Banking.Model.Account.Factories
{
    /// <summary>
    /// The BankingServiceFactory interface
    /// </summary>
    public interface IBankingServiceFactory : IJsonSerializable<IBankingService>
    {
        /// <summary>
        /// Create a new IBankingService instance
        /// </summary>
        /// <param name="identification">The unique identifier</param>
        /// <param name="bankAccountId">The identification of the bank account associated with the service</param>
        /// <param name="service">The service type</param>
        /// <param name="contractId">The associated contract</param>
        /// <returns>An instance of IBankingService</returns>
        IBankingService Create(Guid identification, Guid bankAccountId, ServiceType service, Guid contractId);        
    }
}
