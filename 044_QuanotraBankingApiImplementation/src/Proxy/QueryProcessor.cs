/*
 * Runs one query against its issuer as a stream of results. Execute wraps ExecuteWithReattach,
 * which forwards ExecuteQuery's results and then reads the issuer's next status. On "Retrying" it
 * swaps Query for its reattached copy and raises an error, so Execute resubscribes once the issuer
 * signals; any other status completes the stream.
 */
using Quanotra.Banking.Api.Implementation.Issuers;
using Quanotra.Banking.Api.Implementation.Queries;
using Quanotra.Banking.Api.Implementation.Results;
using Quanotra.Banking.Api.Queries;
using Quanotra.Banking.Api.Results;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Storage.Log;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;

namespace Quanotra.Banking.Api.Implementation.Proxy
{
	internal sealed class QueryProcessor
	{
		/// <summary>
		/// Writes enums by name in the logged query JSON.
		/// </summary>
		private static JsonSerializerSettings SerializationSettings = new()
		{
			Converters = new JsonConverter[]
			{
				new StringEnumConverter(),
			}
		};

		public QueryProcessor(Issuer issuer, IQuery query)
		{
			Issuer = issuer;
			Query = query;
		}

		public IQuery Query { get; private set; }
		public Issuer Issuer { get; }

		public IObservable<IResult> Execute(CancellationToken token)
		{
			// Each retry error waits for Issuer.NotifyIsStarted() to emit before resubscribing; if
			// the handler stream completes, the results complete without a retry.
			return ExecuteWithReattach(token)
				.RetryWhen(commandRetryExS =>
				{
					return commandRetryExS
						.Select(_ => Issuer.NotifyIsStarted())
						.Concat()
						.MergeUntilAnyCompletes(Issuer.NotifyIsDisposed());
				});
		}

		private IObservable<IResult> ExecuteWithReattach(CancellationToken token)
		{
			return Observable.Create<IResult>(observer =>
			{
				return Observable
					.Concat(
						ExecuteQuery(token).Select(result => new Tuple<IResult, string>(result, null)),
						Issuer.GetStatuses().Take(1).Select(status => new Tuple<IResult, string>(null, status))
						)
					.Subscribe(tuple =>
					{
						// A null result marks the status that was read after the query's results
						// ended.
						if (tuple.Item1 == null)
						{
							if (tuple.Item2 == "Retrying")
							{
								// Must precede OnError, since the error starts the resubscription
								// that reads Query.
								Query = Query.AsReattached();
								observer.OnError(new CommandRetryException(null));
							}
							else
							{
								observer.OnCompleted();
							}
						}
						else
						{
							observer.OnNext(tuple.Item1);
						}
					},
					ex =>
					{
						// Errors never reach RetryWhen: they become one Error result with the full
						// message and stack trace, then completion.
						string message = ex.GetFullMessage() + Environment.NewLine + ex.StackTrace;
						observer.OnNext(new Result(Query.QueryId, ResultType.Error, Query.ResultUrl, String.Empty, new Dictionary<string, string>(), message));
						observer.OnCompleted();
					},
					() => { });
			});
		}

		private IObservable<IResult> ExecuteQuery(CancellationToken token)
		{
			return Observable.Create<IResult>(observer =>
			{
				try
				{
					if (Query.Reattached.ToValue())
					{
						InterfaceProvider.Provide<ILogger>().WriteGlobal("Executing reattached query with id {0}", Query.QueryId);
					}
					else
					{
						InterfaceProvider.Provide<ILogger>().WriteGlobal("Executing query: {0}", JsonConvert.SerializeObject(Query, SerializationSettings));
					}
					// E.g. type Diffs resolves to DiffsQueryRunner in QueryRunner's namespace;
					// with no such class Type.GetType returns null and CreateInstance throws into
					// the catch.
					return
						((QueryRunner)Activator.CreateInstance(Type.GetType(string.Format(CultureInfo.InvariantCulture, "{0}.{1}QueryRunner", typeof(QueryRunner).Namespace, Query.Type.ToString()))))
						.Run(Query, Issuer, token)
						.Subscribe(observer);
				}
				catch (Exception)
				{
					observer.OnNext(new Result(Query.QueryId, ResultType.Error, Query.ResultUrl, string.Empty, new Dictionary<string, string>(), string.Format(CultureInfo.InvariantCulture, "The query type {0} is not supported", Query.Type)));
					observer.OnCompleted();
					return Disposable.Empty;
				}
			});
		}
	}
}
