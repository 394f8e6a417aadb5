/*
 * Domain event for a change to an Ebics contract. The constructor passes the base fields to
 * DomainEvent as "EbicsContractModified" and keeps the contract id, the deactivation flag and the
 * bank signing choice.
 */
using Quanotra.Banking.EventStore.Events;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class EbicsContractModified : DomainEvent, IEbicsContractModified
    {
        public const int SupportedVersion = 1;

        public EbicsContractModified(Guid id, DateTime creationDate, int version, Guid contractId, bool? desactivated, bool useBankSigningService)
             : base(id, "EbicsContractModified", creationDate, version)
        {
            this.ContractId = contractId;
            this.Desactivated = desactivated;
            this.UseBankSigningService = useBankSigningService;
        }

        public Guid ContractId { get; }

        public bool? Desactivated { get; }

        /// <summary>
        /// Unlike Desactivated, this flag is not nullable, so every event carries an explicit
        /// value.
        /// </summary>
        public bool UseBankSigningService { get; }
    }
}
