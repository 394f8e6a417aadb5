/*
 * Rebuilds a rejected-payments event from its dynamic stored form, reading id, date, order id,
 * payment ids and file names and passing 2 as the third constructor argument. Payment ids become
 * payment-info objects through a factory taken from the interface provider, while the typed path
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.EventStore.Implementation.Events;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;
using Newtonsoft.Json.Linq;

namespace Quanotra.Banking.EventStore.Implementation.ES.Migration
{
  internal class PaymentsRejectedV1 : Migrator
  {
    public PaymentsRejectedV1(Dictionary<string, object> context)
      : base(context)
    {
    }

    /// <summary>
    /// Only the dynamic path works here; calling this always throws NotImplementedException.
    /// </summary>
    public override IEnumerable<IDomainEvent> Migrate(IUserConfig config, IDomainEvent evt)
    {
      // We don't modify the schema
      throw new NotImplementedException("Migrate");
    }

    public override IEnumerable<IDomainEvent> MigrateDynamic(IUserConfig config, dynamic evt)
    {
      // Resolved once per call, so every payment id in this event reuses the same factory.
      var infoFactory = InterfaceProvider.Provide<IPaymentInfoFactory>();

#pragma warning disable CA2000 // Dispose objects before losing scope
      return new List<IDomainEvent>()
      {
        new PaymentsRejected(
              (Guid)evt.Id,
              (DateTime)evt.CreationDate,
              2,
              (Guid)evt.OrderId,
              ((IEnumerable<JToken>)evt.PaymentIds)
                .Ensure()
                .Select(paymentId => {
                  // Each payment id is an object with Item1 and Item2 strings, e.g.
                  // {"Item1":"a","Item2":"b"} gives Create("a", "b") followed by six nulls.
                  return infoFactory.Create(
                          (string)paymentId["Item1"],
                          (string)paymentId["Item2"],
                          null, null, null, null, null, null
                          );
                }).ToArray(),
              ((IEnumerable<JToken>)evt.FileNames)
                .Ensure()
                .Select(fileName => (string)fileName)
                .ToArray()
              )
      };
#pragma warning restore CA2000 // Dispose objects before losing scope
    }
  }
}
