/*
 * Describes a Clx access, tagged ClxAccessCreated, by its Guid and two strings, ClientId and
 * ContractNumber. The same Guid type appears as AccessId in ClxAccessUpdated and ClxAccessDeleted.
 */
using System;
using Quanotra.Banking.EventStore.Events;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class ClxAccessCreated : DomainEvent, IClxAccessCreated
    {
        public ClxAccessCreated(Guid id, DateTime creationDate, int version, Guid accessId, string clientId, string contractNumber)
            : base(id, "ClxAccessCreated", creationDate, version)
        {
            AccessId = accessId;
            ClientId = clientId;
            ContractNumber = contractNumber;
        }

        public Guid AccessId { get; }

        public string ClientId { get; }

        public string ContractNumber { get; }

        public const int SupportedVersion = 1;
    }
}
