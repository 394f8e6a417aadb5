/*
 * Immutable bank record holding an identity, version and revision, the institution, the available
 * contract types, and the server and e-banking platform lists. Any change produces a new instance
 * through Update.
 */
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Payment;
using System.Collections.Generic;
namespace Quanotra.Banking.Model.Implementation.Account
{
    internal class Bank : IBank
    {
        #region Constructors
        public Bank(
            System.Guid identification, int version, int revision, IFinancialInstitution institution,
            IEnumerable<ContractType> availableContracts,
            IEnumerable<IEbicsServer> ebicsServers, IEnumerable<IClxServer> clxServers,
            IEBankingPlatform eBankingPlatform)
        {
            this.Identification = identification;
            this.Version = version;
            this.Revision = revision;
            this.Institution = institution;
            // The sequences are stored by reference and not copied, so later changes to the
            // caller's collections show through.
            this.AvailableContracts = availableContracts;
            this.EbicsServers = ebicsServers;
            this.ClxServers = clxServers;
            this.EBankingPlatform = eBankingPlatform;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Keeps Identification and Institution from this instance and takes everything else from
        /// the arguments, leaving the original unchanged. Nothing checks that version or revision
        /// increase, so passing version 2 and revision 0 over version 3 is accepted.
        /// </summary>
        public IBank Update(int version, int revision,
            IEnumerable<ContractType> availableContracts,
            IEnumerable<IEbicsServer> ebicsServers, IEnumerable<IClxServer> clxServers,
            IEBankingPlatform eBankingPlatform)
        {
            return new Bank(this.Identification, version, revision, this.Institution,
                availableContracts, ebicsServers, clxServers, eBankingPlatform);
        }
        #endregion

        #region Public properties
        public System.Guid Identification { get; }
        public int Version { get; }
        public int Revision { get; }
        public IFinancialInstitution Institution { get; }
        public IEnumerable<ContractType> AvailableContracts { get; }
        public IEnumerable<IEbicsServer> EbicsServers { get; }
        public IEnumerable<IClxServer> ClxServers { get; }
        public IEBankingPlatform EBankingPlatform { get; }
        #endregion
    }
}
