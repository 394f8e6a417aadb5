/*
 * Describes one Bvr, identified by a string id and tagged BvrUpdated, carrying ClientBvrNumber, a
 * creditor IParty and V11Line.
 */
using System;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class BvrUpdated : DomainEvent, IBvrUpdated
    {
        public BvrUpdated(Guid id, DateTime creationDate, int version, string bvrId, string clientBvrNumber, IParty creditor, string v11Line)
            : base(id, "BvrUpdated", creationDate, version)
        {
            // Every field is a reference type stored without validation, so any of them may be
            // null.
            BvrId = bvrId;
            ClientBvrNumber = clientBvrNumber;
            Creditor = creditor;
            V11Line = v11Line;
        }

        public string BvrId { get; }

        public string ClientBvrNumber { get; }

        public IParty Creditor { get; }

        public string V11Line { get; }

        public const int SupportedVersion = 1;
    }
}
