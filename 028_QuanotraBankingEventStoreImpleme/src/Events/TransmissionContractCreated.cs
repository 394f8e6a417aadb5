/*
 * Carries a whole ITransmissionContract, tagged TransmissionContractCreated. SupportedVersion is
 * 2, but the version argument is stored unchanged and is not compared with it.
 */
using System;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class TransmissionContractCreated : DomainEvent, ITransmissionContractCreated
    {
        public TransmissionContractCreated(Guid id, DateTime creationDate, int version, ITransmissionContract contract)
            : base(id, "TransmissionContractCreated", creationDate, version)
        {
            Contract = contract;
        }

        public ITransmissionContract Contract { get; }

        public const int SupportedVersion = 2;
    }
}
