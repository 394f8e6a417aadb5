/*
 * Names a transmission contract only by its Guid, tagged TransmissionContractDeleted, with the
 * version passed through unchanged.
 */
using System;
using Quanotra.Banking.EventStore.Events;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class TransmissionContractDeleted : DomainEvent, ITransmissionContractDeleted
    {
        public TransmissionContractDeleted(Guid id, DateTime creationDate, int version, Guid contractId)
            : base(id, "TransmissionContractDeleted", creationDate, version)
        {
            ContractId = contractId;
        }

        public Guid ContractId { get; }

        public const int SupportedVersion = 1;
    }
}
