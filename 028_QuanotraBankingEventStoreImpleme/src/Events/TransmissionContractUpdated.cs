/*
 * Describes a transmission contract, tagged TransmissionContractUpdated, by its Guid and a plain
 * bool IsPasswordStored.
 */
using System;
using Quanotra.Banking.EventStore.Events;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class TransmissionContractUpdated : DomainEvent, ITransmissionContractUpdated
    {
        public TransmissionContractUpdated(Guid id, DateTime creationDate, int version, Guid contractId, bool isPasswordStored)
            : base(id, "TransmissionContractUpdated", creationDate, version)
        {
            ContractId = contractId;
            // Unlike the nullable flags in other events, this bool cannot be null, so it always
            // holds a definite true or false.
            IsPasswordStored = isPasswordStored;
        }

        public Guid ContractId { get; }

        public bool IsPasswordStored { get; }

        public const int SupportedVersion = 1;
    }
}
