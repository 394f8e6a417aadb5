using Quanotra.Banking.Model.Payment;
using System.Collections.Generic;
using System;

namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// Informations of a bank synchronized with the EAM server.
    /// </summary>
    public interface IBank
    {
        /// <summary>
        /// Create a new bank with the institution unchanged
        /// </summary>
        /// <param name="version"></param>
        /// <param name="revision"></param>
        /// <param name="availableContracts"></param>
        /// <param name="eBankingPlatform"></param>
        /// <returns></returns>
        IBank Update(int version, int revision, IEnumerable<ContractType> availableContracts, IEnumerable<IEbicsServer> ebicsServers, IEnumerable<IClxServer> clxServers, IEBankingPlatform eBankingPlatform);

        /// <summary>
        /// Gets the bank identification.
        /// </summary>
        /// <value>The identification.</value>
        Guid Identification { get; }

        /// <summary>
        /// Gets the bank version.
        /// </summary>
        /// <value>The version.</value>
        int Version { get; }

        /// <summary>
        /// Gets the bank revision.
        /// </summary>
        /// <value>The revision.</value>
        int Revision { get; }

        /// <summary>
        /// Gets the financial institution.
        /// </summary>
        IFinancialInstitution Institution { get; }

        /// <summary>
        /// Gets the available contracts.
        /// </summary>
        IEnumerable<ContractType> AvailableContracts { get; }

        /// <summary>
        /// Gets the available Ebics servers.
        /// </summary>
        IEnumerable<IEbicsServer> EbicsServers { get; }

        /// <summary>
        /// Gets the available CLX servers.
        /// </summary>
        IEnumerable<IClxServer> ClxServers { get; }

        /// <summary>
        /// Gets the available URLs to EBanking servers.
        /// </summary>
        IEBankingPlatform EBankingPlatform { get; }
    }
}
