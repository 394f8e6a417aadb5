/*
 * Migration step for imported-files events whose typed and dynamic paths both return an empty
 * list, so any event passed through it produces no replacement events at all.
 */
using System.Collections.Generic;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.EventStore.Implementation.Events;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils;

namespace Quanotra.Banking.EventStore.Implementation.ES.Migration
{
  internal class FilesImportedV1 : Migrator
  {
    public FilesImportedV1(Dictionary<string, object> context)
      : base(context)
    {
    }

    public override IEnumerable<IDomainEvent> Migrate(IUserConfig config, IDomainEvent evt)
    {
      return new List<IDomainEvent>();
    }

    public override IEnumerable<IDomainEvent> MigrateDynamic(IUserConfig config, dynamic evt)
    {
      return new List<IDomainEvent>();
    }
  }
}
