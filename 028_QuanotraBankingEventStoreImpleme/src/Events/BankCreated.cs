/*
 * Carries a whole IBank object, tagged BankCreated. SupportedVersion is 2, but the constructor
 * stores whatever version it receives.
 */
using System;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class BankCreated : DomainEvent, IBankCreated
    {
        public BankCreated(Guid id, DateTime creationDate, int version, IBank bank)
            : base(id, "BankCreated", creationDate, version)
        {
            Bank = bank;
        }

        public IBank Bank { get; }

        public const int SupportedVersion = 2;
    }
}
