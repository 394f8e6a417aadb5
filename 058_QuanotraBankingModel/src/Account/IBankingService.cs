using System;

namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// Interface declaring a banking service
    /// </summary>
    public interface IBankingService
    {
        /// <summary>
        /// Gets the internal identifier
        /// </summary>
        Guid Identification { get; }

        /// <summary>
        /// Identification of the bank account owning this service
        /// </summary>
        Guid BankAccountId { get; }

        /// <summary>
        /// The service type type
        /// </summary>
        ServiceType Service { get; }

        /// <summary>
        /// The contract this service is derived from.
        /// </summary>
        Guid ContractId { get; }
    }
}
