/*
 * Domain event for creating an Ebics user. It bundles the Ebics id, the user, partner and bank
 * objects and a date, and passes id, creation date, version and the name "EbicsUserCreated" to
 * DomainEvent.
 */
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Ebics;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class EbicsUserCreated : DomainEvent, IEbicsUserCreated
    {
        public const int SupportedVersion = 1;

        public EbicsUserCreated(Guid id, DateTime creationDate, int version, Guid ebicsId, IEbicsUser user, IEbicsPartner partner, IEbicsBank bank, DateTime date)
             : base(id, "EbicsUserCreated", creationDate, version)
        {
            this.EbicsId = ebicsId;
            this.User = user;
            this.Partner = partner;
            this.Bank = bank;
            this.Date = date;
        }

        public Guid EbicsId { get; }

        public IEbicsUser User { get; }

        public IEbicsPartner Partner { get; }

        public IEbicsBank Bank { get; }

        /// <summary>
        /// Independent of the creationDate given to the base; nothing here ties the two together.
        /// </summary>
        public DateTime Date { get; }
    }
}
