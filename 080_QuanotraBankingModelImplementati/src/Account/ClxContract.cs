/*
 * Transmission contract of type Clx that adds a contract number, an access id and a platform to
 * the base contract fields, and stays immutable.
 */
using System;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Model.Implementation.Account
{
    internal class ClxContract : TransmissionContract, IClxContract
    {
        /// <summary>
        /// The contract type is fixed to ContractType.Clx and passed to the TransmissionContract
        /// base together with the shared fields.
        /// </summary>
        public ClxContract(Guid identification, Guid bankId, string title, bool? desactivated, bool passwordStored,
            string contractNumber, Guid accessId, PlatformType platform) : base(identification, ContractType.Clx, bankId, title, desactivated, passwordStored)
        {
            ContractNumber = contractNumber;
            AccessId = accessId;
            Platform = platform;
        }
        /// <summary>
        /// Rebuilds the contract with every other value copied, so only the stored-password flag
        /// differs and the original instance is unchanged.
        /// </summary>
        public override ITransmissionContract WithPasswordStored(bool passwordStored) => new ClxContract(this.Identification, this.BankId, this.Title, this.Desactivated, passwordStored, this.ContractNumber, this.AccessId, this.Platform);
        public string ContractNumber { get; }
        public Guid AccessId { get; }
        public PlatformType Platform { get; }
    }
}
