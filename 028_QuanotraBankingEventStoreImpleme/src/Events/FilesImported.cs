/*
 * Domain event holding imported files as name and content pairs plus an optional import date; the
 * base event gets the fixed name "FilesImported" with the id, creation date and version.
 */
namespace Quanotra.Banking.EventStore.Implementation.Events
{
    using Quanotra.Banking.EventStore.Events;
    using System;

    class FilesImported
        : DomainEvent, IFilesImported
    {
        // NB. Dates should always be expressed in UTC internally.

        public FilesImported(Guid id, DateTime creationDate, int version, Tuple<string, byte[]>[] files, DateTime? importDate)
            : base(id, "FilesImported", creationDate, version)
        {
            // The array is kept by reference, not copied.
            this.Files = files;
            this.ImportDate = importDate;
        }

        public const int SupportedVersion = 1;

        public Tuple<string, byte[]>[]      Files       { get; }
        public DateTime?                    ImportDate  { get; }
    }
}
