/*
 * Specializes the generic feed manager for items pairing a string with a domain event, passing
 * false to the base constructor.
 */
using System;
using System.Threading;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Base.Utils;
using System.Collections.Generic;

namespace Quanotra.Banking.EventStore.Implementation.ES.Diffs
{
  internal class EventFeedsManager : FeedsManager<Tuple<string, IDomainEvent>>
  {
    public EventFeedsManager()
      : base(false)
    {
    }

    /// <summary>
    /// Hides any same-named base member and simply returns the base feed subscription for the given
    /// token.
    /// </summary>
    public new IObservable<Tuple<string, Dictionary<string, string>, Tuple<string, IDomainEvent>>> SubscribeToDiffs(CancellationToken token)
    {
      return base.SubscribeToFeeds(token);
    }
  }
}
