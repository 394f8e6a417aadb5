/*
 * Domain event recording the letters saved for one Ebics record. It passes the base fields to
 * DomainEvent as "EbicsLettersSaved" and keeps the Ebics id and the IEbicsLetters object exactly
 * as given.
 */
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Ebics;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class EbicsLettersSaved : DomainEvent, IEbicsLettersSaved
    {
        public const int SupportedVersion = 1;

        public EbicsLettersSaved(Guid id, DateTime creationDate, int version, Guid ebicsId, IEbicsLetters letters)
             : base(id, "EbicsLettersSaved", creationDate, version)
        {
            this.EbicsId = ebicsId;
            this.Letters = letters;
        }

        public Guid EbicsId { get;  }
        public IEbicsLetters Letters { get; }
    }
}
