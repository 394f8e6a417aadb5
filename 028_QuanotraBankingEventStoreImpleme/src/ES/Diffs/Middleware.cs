/*
 * Base for stream stages that keep only feed items whose event type is selected and turn each kept
 * event into a diff through a subclass-supplied transform.
 */
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace Quanotra.Banking.EventStore.Implementation.ES.Diffs
{
  internal abstract class Middleware
  {
    public Middleware(params string[] eventsToSelect)
    {
      EventsToSelect = eventsToSelect;
    }

    private IEnumerable<string> EventsToSelect { get; }

    protected abstract Tuple<string, object> Transform(IDomainEvent evt);

    public IObservable<Tuple<string, Dictionary<string, string>, Diff>> Apply(IObservable<Tuple<string, Dictionary<string, string>, Tuple<string, IDomainEvent>>> source)
    {
      return source
        .Where(tuple => !EventsToSelect.Any() || EventsToSelect.Contains(tuple.Item3.Item2.Type))
        .Select(tuple => {
          var transformed = Transform(tuple.Item3.Item2);

          // The transform's first item and second item are handed to ToDiff.
          return tuple.ToDiff(transformed.Item1, transformed.Item2);
        });
    }
  }
}
