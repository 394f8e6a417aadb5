/*
 * Carries a complete IBvrAccount, tagged BvrAccountCreated. The account is referenced rather than
 * copied, so later changes to that object show through this event.
 */
using System;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class BvrAccountCreated : DomainEvent, IBvrAccountCreated
    {
        public BvrAccountCreated(Guid id, DateTime creationDate, int version, IBvrAccount account)
            : base(id, "BvrAccountCreated", creationDate, version)
        {
            Account = account;
        }

        public IBvrAccount Account { get; }

        public const int SupportedVersion = 1;
    }
}
