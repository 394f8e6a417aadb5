/*
 * Domain event contract carrying imported files as string-and-byte-array pairs and an import date.
 */
namespace Quanotra.Banking.EventStore.Events
{
    using System;

    public interface IFilesImported : IDomainEvent
    {
        /// <summary>
        /// Both this array and ImportDate are nullable.
        /// </summary>
        Tuple<string, byte[]>[]? Files { get; }
        DateTime? ImportDate { get; }
    }
}
