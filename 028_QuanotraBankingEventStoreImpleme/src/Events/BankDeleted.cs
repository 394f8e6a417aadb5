/*
 * Names a bank only by its Guid, tagged BankDeleted. The version comes from the caller and is
 * stored unchanged.
 */
using System;
using Quanotra.Banking.EventStore.Events;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class BankDeleted : DomainEvent, IBankDeleted
    {
        public BankDeleted(Guid id, DateTime creationDate, int version, Guid bankId)
            : base(id, "BankDeleted", creationDate, version)
        {
            BankId = bankId;
        }

        public Guid BankId { get; }

        public const int SupportedVersion = 1;
    }
}
