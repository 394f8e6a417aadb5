/*
 * Identifies an Iban account only by its Guid, tagged IbanAccountDeleted, with the version
 * supplied by the caller.
 */
using System;
using Quanotra.Banking.EventStore.Events;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class IbanAccountDeleted : DomainEvent, IIbanAccountDeleted
    {
        public IbanAccountDeleted(Guid id, DateTime creationDate, int version, Guid accountId)
            : base(id, "IbanAccountDeleted", creationDate, version)
        {
            AccountId = accountId;
        }

        public Guid AccountId { get; }

        public const int SupportedVersion = 1;
    }
}
