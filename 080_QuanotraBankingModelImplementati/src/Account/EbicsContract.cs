/*
 * Represents an EBICS transmission contract as an immutable object. The shared contract data goes
 * to TransmissionContract with the type fixed to ContractType.Ebics. The EBICS id, platform and
 * bank signing service choice are kept in get-only properties. Each With method copies every field
 * into a new instance and replaces exactly one value.
 */
using Quanotra.Banking.Model.Account;

using System;

namespace Quanotra.Banking.Model.Implementation.Account
{
    internal class EbicsContract : TransmissionContract, IEbicsContract
    {
        public EbicsContract(
            Guid identification,
            Guid bankId,
            string title,
            bool? desactivated,
            bool passwordStored,
            Guid ebicsId,
            PlatformType platform,
            bool? useBankSigningService)
            : base(
                  identification,
                  ContractType.Ebics,
                  bankId,
                  title,
                  desactivated,
                  passwordStored)
        {
            this.EbicsId = ebicsId;
            this.Platform = platform;
            this.UseBankSigningService = useBankSigningService;
        }

        /// <summary>
        /// Overrides the base copy so that the copy keeps its concrete EbicsContract type and its
        /// EBICS-specific fields.
        /// </summary>
        public override ITransmissionContract WithPasswordStored(bool passwordStored)
        {
            return new EbicsContract(this.Identification, this.BankId, this.Title, this.Desactivated, passwordStored, this.EbicsId, this.Platform, this.UseBankSigningService);
        }

        /// <summary>
        /// This method does not override anything in the base class. The bool argument is stored
        /// into a nullable property, so a contract returned from here never has a null
        /// UseBankSigningService.
        /// </summary>
        public ITransmissionContract WithUseBankSigningService(bool useBankSigningService)
        {
            return new EbicsContract(this.Identification, this.BankId, this.Title, this.Desactivated, this.PasswordStored, this.EbicsId, this.Platform, useBankSigningService);
        }

        public Guid EbicsId
        {
            get;
        }

        public PlatformType Platform
        {
            get;
        }

        public bool? UseBankSigningService
        {
            get;
        }
    }
}
