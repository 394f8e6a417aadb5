using Quanotra.Banking.EventStore.Events;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.EventStore.Implementation.ES.Diffs
{
  /// <summary>
  /// Turns (source endpoint, user data, (event id, event)) feeds into diffs through a middleware.
  /// </summary>
  internal static class MiddlewareExtensions
  {
    /// <summary>
    /// No named middleware exists in the program, so every name gives each event as its own diff.
    /// </summary>
    public static IObservable<Tuple<string, Dictionary<string, string>, Diff>> ApplyMiddleware(this IObservable<Tuple<string, Dictionary<string, string>, Tuple<string, IDomainEvent>>> source, string middleware)
    {
      return new EventsMiddleware().Apply(source);
    }

    /// <summary>
    /// The diff keeps the event id as its sequence number.
    /// </summary>
    public static Tuple<string, Dictionary<string, string>, Diff> ToDiff(this Tuple<string, Dictionary<string, string>, Tuple<string, IDomainEvent>> tuple, string type, object payload)
    {
      return new Tuple<string, Dictionary<string, string>, Diff>(tuple.Item1, tuple.Item2, new Diff(type, tuple.Item3.Item1, payload));
    }

    private class EventsMiddleware : Middleware
    {
      protected override Tuple<string, object> Transform(IDomainEvent evt)
      {
        return new Tuple<string, object>(evt.Type, evt);
      }
    }
  }
}
