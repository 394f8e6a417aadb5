/*
 * Emits a Data result every 5000 ms for a ping query until the token is cancelled, the
 * subscription is disposed or the issuer reports the status "Disposed". Ping runs a blocking wait
 * loop on a pool thread and pushes results to the observer. Run pairs each ping with the issuer's
 * latest status, and ReduceResultAndStatus swaps in a QueryCompleted result once that status is
 * "Disposed", which then ends the stream. A reattached query completes at once without any ping.
 */
using System;
using System.Threading;
using Quanotra.Banking.Api.Implementation.Issuers;
using Quanotra.Banking.Api.Implementation.Queries;
using Quanotra.Banking.Api.Implementation.Results;
using Quanotra.Banking.Api.Queries;
using Quanotra.Banking.Api.Results;
using Quanotra.Banking.Base.Extensions;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Reactive.Disposables;
using System.Collections.Generic;

namespace Quanotra.Banking.Api.Implementation.Proxy
{
    internal class PingQueryRunner : QueryRunner
    {
        /// <summary>
        /// Used both as the wait timeout and as the text of every ping result, which therefore
        /// always reads "5000" in invariant culture.
        /// </summary>
        static int PingInterval = 5000; // ms

        public override IObservable<IResult> Run(
            IQuery query,
            Issuer issuer,
            CancellationToken token
        )
        {
            // Each ping is paired with the latest issuer status; TakeWhile ends the stream on the
            // first non-Data result, so the QueryCompleted result for a disposed issuer is never sent.
            return Ping(query, issuer, token)
                .WithLatestValueFrom(issuer.GetStatuses())
                .Select(tuple => ReduceResultAndStatus(tuple.Item1, tuple.Item2))
                .TakeWhile(result => result.Type == ResultType.Data);
        }

        private IResult ReduceResultAndStatus(IResult result, string status)
        {
            // Exact, case-sensitive string match; any other status, including null, lets the ping
            // result through unchanged.
            if (status == "Disposed")
            {
                return new Result(
                    result.QueryId,
                    ResultType.QueryCompleted,
                    result.Url,
                    "",
                    new Dictionary<string, string>(),
                    "Issuer disposed"
                );
            }
            else
            {
                return result;
            }
        }

        private IObservable<IResult> Ping(
            IQuery query,
            Issuer issuer,
            CancellationToken token
        ) =>
            Observable.Create<IResult>(observer =>
            {
                // Linked source: it is cancelled either by the caller's token or by disposing the
                // subscription (see the returned disposable), and either one stops the loop.
                var stop = CancellationTokenSource.CreateLinkedTokenSource(token);
                // A reattached query sends no pings and only completes.
                if (query.Reattached.ToValue())
                {
                    observer.OnCompleted();
                }
                else
                {
                    // Caller cancellation completes the observer directly; the loop itself ends
                    // through the linked source, which sees the same cancellation.
                    token.Register(() =>
                    {
                        observer.OnCompleted();
                    });

                    // A blocking wait loop runs on a pool thread. It ends when the token is
                    // cancelled or the subscription is disposed.
                    Task.Run(() =>
                    {
                        try
                        {
                            while (!stop.IsCancellationRequested)
                            {
                                // WaitOne returns true when stop is signalled within the interval,
                                // so the loop exits without sending; on timeout it returns false
                                // and a ping goes out. The first ping therefore arrives 5000 ms
                                // after subscription, not at once.
                                if (stop.Token.WaitHandle.WaitOne(PingInterval)) break;
                                observer.OnNext(
                                    new Result(
                                        query.QueryId,
                                        ResultType.Data,
                                        query.ResultUrl,
                                        "",
                                        new Dictionary<string, string>(),
                                        PingInterval.ToString(System.Globalization.CultureInfo.InvariantCulture)
                                    )
                                );
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception from waiting or from a downstream OnNext ends the
                            // stream as an error.
                            observer.OnError(ex);
                        }
                    });

                }



                // Disposal only cancels; the pool thread notices it at its next wait and exits.
                return Disposable.Create(() => stop.Cancel());
            });
    }
}
