/*
 * Builds the diff stream for a DiffsQuery from the event store: persisted diffs selected by the
 * query's start point, then running diffs of the same middleware.
 */
using Quanotra.Banking.Api.Implementation.Issuers;
using Quanotra.Banking.Api.Implementation.Results;
using Quanotra.Banking.Api.Queries;
using Quanotra.Banking.Api.Results;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.EventStore.ES;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;

namespace Quanotra.Banking.Api.Implementation.Queries
{
	internal static class DiffsQueryExtensions
	{
		internal static IObservable<Tuple<string, Dictionary<string, string>, string, string, object, string>> GetAllDiffs(
			this IEventStore eventStore,
			DiffsQuery query, CancellationToken token)
		{
			// Stored diffs are sent first and running diffs follow, so no gap appears between
			// history and live changes; a diff already sent from history (same sequence number)
			// is not sent twice.
			return eventStore.RunningDiffs(query.Middleware, token)
				.After(eventStore.GetStoredDiffs(query), diff => diff.Item4);
		}

		internal static IObservable<Tuple<string, Dictionary<string, string>, string, string, object, string>> GetStoredDiffs(
			this IEventStore eventStore,
			DiffsQuery query)
		{
			return Observable.Create<Tuple<string, Dictionary<string, string>, string, string, object, string>>(observer =>
			{
				try
				{
					// A reattached query replays no stored diffs and completes at once.
					if (query.Reattached.ToValue())
					{
						observer.OnCompleted();
						return System.Reactive.Disposables.Disposable.Empty;
					}
					else if (string.IsNullOrWhiteSpace(query.StartSequenceNumber))
					{
						// No start point reads persisted diffs from commit 0, event 0.
						return eventStore
						.PersistedDiffs(query.Middleware, 0, 0)
						.Subscribe(observer);
					}

					// '12-3' splits into commit 12 and event 3; through DiffsQueryRunner the
					// digits-dash-digits shape is already checked, and a number too large for int
					// throws, which the catch passes on as OnError.
					var splitted = query.StartSequenceNumber.Split('-');
					return eventStore
					.PersistedDiffs(query.Middleware, int.Parse(splitted[0], CultureInfo.InvariantCulture), int.Parse(splitted[1], CultureInfo.InvariantCulture))
					.Subscribe(observer);
				}
				catch(Exception ex)
				{
					// Errors go to the subscriber instead of escaping Observable.Create.
					observer.OnError(ex);
				}
				return System.Reactive.Disposables.Disposable.Empty;
			});
		}
	}
}
