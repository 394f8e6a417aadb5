using Quanotra.Banking.Api.Implementation.Issuers;
using Quanotra.Banking.Api.Implementation.Queries;
using Quanotra.Banking.Api.Implementation.Results;
using Quanotra.Banking.Api.Queries;
using Quanotra.Banking.Api.Results;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Storage.Log;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Banking.Api.Implementation.Proxy
{
	/// <summary>
	/// Queues incoming queries, runs up to five at once and tracks each one's cancellation until it
	/// ends.
	/// </summary>
	internal class QueryProxy : IDisposable
	{
		private readonly IDispatchQueue<QueryProcessor> ProcessorsQueue;
		private readonly IDispatchQueue<Tuple<Guid, bool>> AbortingQueriesQueue;
		private readonly IssuersCollection Issuers;
		/// <summary>
		/// Holds the cancel source and result URL per queued or running query id. An entry is added
		/// when the query is queued and removed through AbortingQueriesQueue.
		/// </summary>
		private readonly ConcurrentDictionary<Guid, Tuple<CancellationTokenSource, string>> ProcessorsTokens;

		public QueryProxy(IssuersCollection issuers)
		{
			Issuers = issuers;
			ProcessorsTokens = new ConcurrentDictionary<Guid, Tuple<CancellationTokenSource, string>>();

			ProcessorsQueue = InterfaceProvider.Provide<IDispatchQueueFactory>().Create<QueryProcessor>();
			AbortingQueriesQueue = InterfaceProvider.Provide<IDispatchQueueFactory>().Create<Tuple<Guid, bool>>();
		}

		public async Task CreateQuery(IQuery query)
		{
			try
			{
				// Queries for unknown issuers are dropped without a result.
				var issuer = Issuers.Get(query.Issuer);

				if (issuer != null)
				{
					var processor = new QueryProcessor(issuer, query);
					ProcessorsTokens.TryAdd(query.QueryId, new Tuple<CancellationTokenSource, string>(new CancellationTokenSource(), query.ResultUrl));
					await ProcessorsQueue.Feed(processor);
				}
			}
			catch (Exception ex)
			{
				InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "error during query creation");
			}
		}

		public async Task AbortQuery(IQueryAbort queryAbort)
		{
			try
			{
				// A local queued or running query is cancelled here. Otherwise the abort is passed on to the
				// issuer's redirection.
				if (ProcessorsTokens.ContainsKey(queryAbort.QueryId))
				{
					await AbortingQueriesQueue.Feed(new Tuple<Guid, bool>(queryAbort.QueryId, true));
					return;
				}

				var issuer = Issuers.Get(queryAbort.Issuer);
				if (issuer != null && issuer.Redirection != null)
				{
					issuer.Redirection.TryRedirectQueryAbort(queryAbort);
				}
			}
			catch (NullReferenceException)
			{
				//probably issuer was removed (e.g. connection deconfigured), nothing else to do
			}
			catch (Exception ex)
			{
				InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "error during query abort");
			}
		}

		public void Dispose()
		{
			try
			{
				// Cancels every running query before the queues are disposed.
				foreach (var processorToken in ProcessorsTokens)
				{
					try
					{
						processorToken.Value.Item1.Cancel();
					}
					catch (Exception ex)
					{
						InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "could not dispose query with id {0}", processorToken.Key);
					}
				}
				ProcessorsTokens.Clear();
				ProcessorsQueue.Dispose();
				AbortingQueriesQueue.Dispose();
			}
			catch (Exception ex)
			{
				InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "error during query proxy disposing");
			}
		}

		public IObservable<IResult> GetResults()
		{
			// Caps at five processors running their subscriptions at the same time.
			const int maxThreads = 5;
			return ProcessorsQueue.Get()
				.AsParallel(maxThreads)
				.Select(queryProcessor => ExecuteProcessorAndHandleLifetime(queryProcessor))
				.Merge();
		}

		/// <summary>
		/// Must be subscribed for cleanup to happen. Every query end feeds a false entry that only
		/// removes the token, while a user abort feeds true to also cancel it.
		/// </summary>
		public IObservable<Unit> GetAbortedQueries()
		{
			return AbortingQueriesQueue.Get()
				.Select(tuple =>
					{
						ProcessorsTokens.TryRemove(tuple.Item1, out Tuple<CancellationTokenSource, string> removedToken);

						try
						{
							if (tuple.Item2)
							{
								// A missing entry means the query already ended or never started,
								// so there is nothing to cancel.
								removedToken?.Item1?.Cancel();
							}
						}
						catch (Exception ex)
						{
							InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "could not abort query with id {0}", tuple.Item1);
						}
						
					return Unit.Default;
					});
		}

		private IObservable<IResult> ExecuteProcessorAndHandleLifetime(QueryProcessor queryProcessor)
		{
			return Observable.Create<IResult>(observer =>
			{
				try
				{
					// Every early exit still feeds the abort queue, so each query's cleanup
					// follows one path.
					if (queryProcessor.Issuer?.Infrastructure == null || queryProcessor.Issuer?.Redirection == null)
					{
						AbortingQueriesQueue.Feed(new Tuple<Guid, bool>(queryProcessor.Query.QueryId, false));
						observer.OnCompleted();
						return Disposable.Empty;
					}

					// An abort that arrived while the query was queued removed or cancelled its token.
					if (!ProcessorsTokens.TryGetValue(queryProcessor.Query.QueryId, out Tuple<CancellationTokenSource, string> entry) || entry.Item1.IsCancellationRequested)
					{
						// A continuous query still gets its QueryAborted result, as when aborted while running.
						if (queryProcessor.Query.IsContinuous())
						{
							observer.OnNext(new Result(queryProcessor.Query.QueryId, ResultType.QueryAborted, queryProcessor.Query.ResultUrl, String.Empty, new Dictionary<string, string>(), "Issuer disposed"));
						}

						AbortingQueriesQueue.Feed(new Tuple<Guid, bool>(queryProcessor.Query.QueryId, false));
						observer.OnCompleted();
						return Disposable.Empty;
					}

					// Redirected queries run elsewhere, so no token is kept here.
					if (queryProcessor.Issuer.Redirection.TryRedirectQuery(queryProcessor.Query))
					{
						ProcessorsTokens.TryRemove(queryProcessor.Query.QueryId, out Tuple<CancellationTokenSource, string> redirectedToken);
						AbortingQueriesQueue.Feed(new Tuple<Guid, bool>(queryProcessor.Query.QueryId, false));
						observer.OnCompleted();
						return Disposable.Empty;
					}

					// ignore query if the issuer has been disposed in the mean time
					// query processors that were running on the current thread that just got disposed could be executed anyway
					// that's why we need to check it
					var issuerStatus = queryProcessor.Issuer.GetLatestStatus();
					if (issuerStatus == "Initial" || issuerStatus == "Disposed")
					{
						AbortingQueriesQueue.Feed(new Tuple<Guid, bool>(queryProcessor.Query.QueryId, false));
						observer.OnCompleted();
						return Disposable.Empty;
					}

					// Marks whether a QueryAborted result was already sent, so continuous queries
					// don't get a second one.
					bool abortedSent = false;
					// Registered when the query is queued, so an abort arriving before or during
					// start-up can find the token.
					var cts = entry.Item1;
					return queryProcessor.Execute(cts.Token)
					.Subscribe(result =>
					{
						if (result.Type == ResultType.QueryAborted)
						{
							abortedSent = true;
						}

						observer.OnNext(result);
					},
					ex =>
					{
						InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Error during query of type {0} with id {1}", queryProcessor.Query.Type, queryProcessor.Query.QueryId);
						AbortingQueriesQueue.Feed(new Tuple<Guid, bool>(queryProcessor.Query.QueryId, false));
						observer.OnCompleted();
					},
					() =>
					{
						// A continuous query that ended without a QueryAborted result is told its
						// issuer went away.
						if (queryProcessor.Query.IsContinuous() && !abortedSent)
						{
							observer.OnNext(new Result(queryProcessor.Query.QueryId, ResultType.QueryAborted, queryProcessor.Query.ResultUrl, String.Empty, new Dictionary<string, string>(), "Issuer disposed"));
						}

						AbortingQueriesQueue.Feed(new Tuple<Guid, bool>(queryProcessor.Query.QueryId, false));
						observer.OnCompleted();
					});
				}
				catch(Exception ex)
				{
					InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Error during query of type {0} with id {1}", queryProcessor.Query.Type, queryProcessor.Query.QueryId);
					AbortingQueriesQueue.Feed(new Tuple<Guid, bool>(queryProcessor.Query.QueryId, false));
					observer.OnCompleted();
				}
				return Disposable.Empty;
			});
		}
	}
}
