/*
 * Migration step for bank-created events that rebuilds the event with the same id, creation date
 * and bank, passing 2 as the third constructor argument.
 */
using System.Collections.Generic;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.EventStore.Implementation.Events;

namespace Quanotra.Banking.EventStore.Implementation.ES.Migration
{
  internal class BankCreatedV1 : Migrator
  {
    public BankCreatedV1(Dictionary<string, object> context)
      : base(context)
    {
    }

    public override IEnumerable<IDomainEvent> Migrate(IUserConfig config, IDomainEvent evt)
    {
      // Callers must pass a BankCreated: for any other type the as-cast gives null and the
      // property reads below throw.
      var typedEvt = evt as BankCreated;
#pragma warning disable CA2000 // Dispose objects before losing scope
      return new List<IDomainEvent>()
      {
        new BankCreated(
              typedEvt.Id,
              typedEvt.CreationDate,
              2,
              typedEvt.Bank
              )
      };
#pragma warning restore CA2000 // Dispose objects before losing scope
    }

    public override IEnumerable<IDomainEvent> MigrateDynamic(IUserConfig config, dynamic evt)
    {
      // The dynamic path always yields an empty list.
      return new List<IDomainEvent>();
    }
  }
}
