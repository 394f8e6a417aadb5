/*
 * Domain event assigning a string value to a setting key, with an IsPublic flag, and passing the
 * base fields to DomainEvent as "SettingSet".
 */
using Quanotra.Banking.EventStore.Events;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class SettingSet : DomainEvent, ISettingSet
    {
        public const int SupportedVersion = 1;

        public SettingSet(Guid id, DateTime creationDate, int version, string key, string value, bool isPublic)
             : base(id, "SettingSet", creationDate, version)
        {
            this.Key = key;
            // Value is a plain string and is stored without any null check.
            this.Value = value;
            this.IsPublic = isPublic;
        }

        public string Key { get;  }

        public string Value { get;  }

        public bool IsPublic { get; }
    }
}
