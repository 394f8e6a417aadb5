/*
 * Carries a complete IIbanAccount, tagged IbanAccountCreated. The account is referenced rather
 * than copied, so later changes to that object show through this event.
 */
using System;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class IbanAccountCreated : DomainEvent, IIbanAccountCreated
    {
        public IbanAccountCreated(Guid id, DateTime creationDate, int version, IIbanAccount account)
            : base(id, "IbanAccountCreated", creationDate, version)
        {
            Account = account;
        }

        public IIbanAccount Account { get; }

        public const int SupportedVersion = 1;
    }
}
