/*
 * Describes a Clx contract, tagged ClxContractModified, by its Guid and a nullable Desactivated
 * flag.
 */
using System;
using Quanotra.Banking.EventStore.Events;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class ClxContractModified : DomainEvent, IClxContractModified
    {
        public ClxContractModified(Guid id, DateTime creationDate, int version, Guid contractId, bool? desactivated)
            : base(id, "ClxContractModified", creationDate, version)
        {
            ContractId = contractId;
            // Null is a third state, distinct from true and false, and is stored as given.
            Desactivated = desactivated;
        }

        public Guid ContractId { get; }

        public bool? Desactivated { get; }

        public const int SupportedVersion = 1;
    }
}
