/*
 * Creates bank descriptions that list the available contract types plus optional EBICS servers,
 * CLX servers and an e-banking platform. The constructor gives the Factory base interface-to-class
 * converters for the nested interface types. These cover the institution, address, account,
 * servers, server URLs, API versions, platform, signing service and order type configuration.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;
using Quanotra.Banking.Model.Payment;

using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Implementation.Account.Factories
{
    internal class BankFactory : Factory<IBank, Bank>, IBankFactory
    {
        public BankFactory()
            : base(
                  new InterfaceConverter<IFinancialInstitution, Payment.FinancialInstitution>(),
                  new InterfaceConverter<IAddress, Payment.Address>(),
                  new InterfaceConverter<IAccount, Payment.Account>(),
                  new InterfaceConverter<IEbicsServer, EbicsServer>(),
                  new InterfaceConverter<IClxServer, ClxServer>(),
                  new InterfaceConverter<IClxServerUrls, ClxServerUrls>(),
                  new InterfaceConverter<IClxApiVersions, ClxApiVersions>(),
                  new InterfaceConverter<IEBankingPlatform, EBankingPlatform>(),
                  new InterfaceConverter<IEbicsBankSigningService, EbicsBankSigningService>(),
                  new InterfaceConverter<IEbicsOrderTypeConfiguration, EbicsOrderTypeConfiguration>()
              )
        {
        }

        /// <summary>
        /// The server lists and the platform default to null when omitted, and those nulls reach
        /// Bank unchanged.
        /// </summary>
        public IBank Create(
            Guid identification,
            int version,
            int revision,
            IFinancialInstitution institution,
            IEnumerable<ContractType> availableContracts,
            IEnumerable<IEbicsServer> ebicsServers = null,
            IEnumerable<IClxServer> clxServers = null,
            IEBankingPlatform eBankingPlatform = null)
        {
            return new Bank(identification, version, revision, institution, availableContracts, ebicsServers, clxServers, eBankingPlatform);
        }

        /// <summary>
        /// Builds a standalone ClxApiVersions object, tied to no bank, from four version strings
        /// taken in this order.
        /// </summary>
        public IClxApiVersions CreateCustomVersions(
            string assetsAccounts,
            string contractContract,
            string contractPerson,
            string paymentPain)
        {
            return new ClxApiVersions(assetsAccounts, contractContract, contractPerson, paymentPain);
        }
    }
}
