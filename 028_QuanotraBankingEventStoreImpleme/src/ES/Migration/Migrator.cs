/*
 * Abstract base for per-event migration steps: each takes a user config and an event, typed or
 * dynamic, and returns the events to put in its place, keeping the dictionary given at
 * construction as Context.
 */
using System.Collections.Generic;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.EventStore.Events;

namespace Quanotra.Banking.EventStore.Implementation.ES.Migration
{
  internal abstract class Migrator
  {
    public Dictionary<string, object> Context { get; }

    public abstract IEnumerable<IDomainEvent> Migrate(IUserConfig config, IDomainEvent evt);

    public abstract IEnumerable<IDomainEvent> MigrateDynamic(IUserConfig config, dynamic evt);

    public Migrator(Dictionary<string, object> context)
    {
      Context = context;
    }
  }
}
