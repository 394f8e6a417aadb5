/*
 * Domain event naming a removed setting by its string key, with the base fields passed to
 * DomainEvent as "SettingDeleted".
 */
using Quanotra.Banking.EventStore.Events;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class SettingDeleted : DomainEvent, ISettingDeleted
    {
        public const int SupportedVersion = 1;

        public SettingDeleted(Guid id, DateTime creationDate, int version, string key)
             : base(id, "SettingDeleted", creationDate, version)
        {
            this.Key = key;
        }

        public string Key { get; }
    }
}
