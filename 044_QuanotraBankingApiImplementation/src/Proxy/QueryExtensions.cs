/*
 * Wraps query result streams with error classification, retries and error reporting. RetryOnErrors
 * passes the source through HandleNonRetryingErrors, which turns each failure into one of three
 * marker exceptions or into a single Error result. RetryWhen then asks NotifyRetry when to
 * resubscribe, and an IssuerRetryingErrorException escapes to RetryOnErrors, which recurses with a
 * growing delay until MaxRetryTimeout is reached. HandleAsQueryUnknownException and
 * HandleAsContinuousQueryException turn exceptions into Error or QueryCompleted results without
 * completing the observer, and LogState records which issuer parts were reachable when an error is
 * logged.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Banking.Api.Exceptions;
using Quanotra.Banking.Api.Implementation.Issuers;
using Quanotra.Banking.Api.Implementation.Queries;
using Quanotra.Banking.Api.Implementation.Results;
using Quanotra.Banking.Api.Queries;
using Quanotra.Banking.Api.Results;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Exceptions;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Infrastructure;
using Quanotra.Banking.Storage.Log;
using Newtonsoft.Json;

namespace Quanotra.Banking.Api.Implementation.Proxy
{
    internal static class QueryExtensions
    {
        /// <summary>
        /// Classifies the source's errors, resubscribes through RetryWhen when NotifyRetry emits,
        /// and passes the whole stream to DelayWithCancellation with delay seconds, or
        /// TimeSpan.Zero when delay is 0. delay doubles as the retry round: 0 on the first attempt
        /// and greater in every retry round, which changes the branch taken for an error.
        /// </summary>
        private static IObservable<IResult>
        HandleNonRetryingErrors(
            this IObservable<IResult> source,
            Query query,
            Issuer issuer,
            int delay,
            CancellationToken token
        )
        {
            // Because && binds tighter than ||, this is true either for a NullReferenceException
            // on the first attempt while the views LiteDB database is null, or whenever the
            // settings local storage is null, whatever the exception or delay. With a null issuer
            // the second half is true, so every error then counts as a start exception.
            static bool IsStartException(Exception ex, int delay, Issuer issuer) =>
                delay == 0
                    && ex is NullReferenceException
                    && issuer?.Infrastructure?.GetViewsManager()?.GetDb()?.Db is null
                || issuer?.Infrastructure?.GetSettings()?.GetLocalStorage() is null;

            // Below, RetryWhen maps each error to NotifyRetry and Concat handles those one at a
            // time: an emitted Unit resubscribes this observable, while an error ends the stream
            // with that error. The signal stream is also combined with issuer.NotifyIsDisposed
            // through MergeUntilAnyCompletes.
            return Observable
                .Create<IResult>(observer =>
                {
                    return source.Subscribe(
                        value =>
                        {
                            observer.OnNext(value);
                        },
                        ex =>
                        {
                            // Branch order matters: a start exception wins over every other test,
                            // and the lock-release check below is reached only on the first
                            // attempt.
                            if (IsStartException(ex, delay, issuer))
                            {
                                observer.OnError(
                                    new OngoingDisposingOperationException(
                                        "A query has been received during a database disposing operation (backup, recovery, etc...)",
                                        ex
                                    )
                                );
                            }
                            else if (
                                delay == 0
                                && ex.Message.Contains(
                                    "The read lock is being released without being held"
                                )
                            )
                            {
                                // The logged delay is the same RetryStoreSynchronizationErrorDelay
                                // that NotifyRetry waits before resubscribing.
                                InterfaceProvider
                                    .Provide<ILogger>()
                                    .WriteGlobal(
                                        "LiteDB concurrency error detected, retrying query with id {0} in {1} seconds",
                                        query.QueryId,
                                        RetryStoreSynchronizationErrorDelay
                                    );
                                // NotifyRetry answers this type with a timed resubscription, which
                                // does not raise the retry round or the delay.
                                observer.OnError(
                                    new StoreSynchronizationException(
                                        "LiteDB concurrency error",
                                        ex
                                    )
                                );
                            }
                            else if (
                                delay > 0
                                || ex.IsDataNotFound()
                                || ex.IsDropboxDetected(issuer?.DataPath)
                            )
                            {
                                // In any retry round (delay > 0), every error not caught by the
                                // start check lands here. NotifyRetry rethrows this type, so it
                                // leaves RetryWhen and is caught by RetryOnErrors, which schedules
                                // the next round.
                                observer.OnError(new IssuerRetryingErrorException(ex));
                            }
                            else
                            {
                                // Other first-attempt errors are not retried: they become one
                                // Error result and the stream then completes normally.
                                ex.HandleAsQueryUnknownException(query, issuer, observer);
                                observer.OnCompleted();
                            }
                        },
                        () =>
                        {
                            observer.OnCompleted();
                        }
                    );
                })
                .RetryWhen(queryExceptionS =>
                    queryExceptionS
                        .Select(ex => ex.NotifyRetry(query, issuer))
                        .Concat()
                        .MergeUntilAnyCompletes(issuer.NotifyIsDisposed())
                )
                .DelayWithCancellation(delay == 0 ? TimeSpan.Zero : TimeSpan.FromSeconds(delay), token);
        }

        /// <summary>
        /// Notify a query that an exception has occurred
        /// An exception might end the query by throwing a <see cref="Exception"/>
        /// Or it might notify the system ready state by completing the observable
        /// </summary>
        private static IObservable<Unit> NotifyRetry(this Exception ex, Query query, Issuer issuer) =>
            Observable.Create<Unit>(
                observer =>
                {
                    // A disposing operation is waited out: the first status outside the busy list
                    // (Backuping, Recovering, Loading, Migrating, Retrying) triggers one
                    // resubscription.
                    if (ex is OngoingDisposingOperationException)
                    {
                        return issuer
                            .GetStatuses()
                            .Where(status =>
                                status != "Backuping"
                                && status != "Recovering"
                                && status != "Loading"
                                && status != "Migrating"
                                && status != "Retrying"
                            )
                            .Take(1)
                            .Select(_ => Unit.Default)
                            .Subscribe(observer);
                    }
                    else if (ex is IssuerRetryingErrorException)
                    {
                        // Rethrowing makes RetryWhen fail with this exception instead of
                        // resubscribing, handing it to RetryOnErrors.
                        return Observable.Throw<Unit>(ex).Subscribe(observer);
                    }
                    else if (ex is StoreSynchronizationException)
                    {
                        // Interval with Take(1) gives one tick after
                        // RetryStoreSynchronizationErrorDelay seconds (5 here) and then completes.
                        return Observable
                            .Interval(TimeSpan.FromSeconds(RetryStoreSynchronizationErrorDelay))
                            .Take(1)
                            .Select(_ => Unit.Default)
                            .Subscribe(observer);
                    }
                    else
                    {
                        // Any other exception resubscribes once issuer.NotifyIsStarted emits.
                        return issuer!.NotifyIsStarted().Subscribe(observer);
                    }
                }
            );
        /// <summary>
        /// Emits exactly one Error result and leaves completion to the caller. A BankingException
        /// found anywhere in the exception is reported by its ErrorCode with the type
        /// "BankingException"; anything else is logged with the issuer state and sent as text that
        /// starts with a hint to check that the issuer loaded.
        /// </summary>
        public static void HandleAsQueryUnknownException(
            this Exception ex,
            Query query,
            Issuer issuer,
            IObserver<IResult> observer
        )
        {
            var knownException = TryExtractKnownException(ex);

            // A null here means no BankingException was found in ex or in what
            // IsExceptionWithCondition examined.
            if (knownException is not null)
            {
                InterfaceProvider
                    .Provide<ILogger>()
                    .WriteCrash(ex, "Known error while starting execute query");
                observer.OnNext(
                    new Result(
                        query.QueryId,
                        ResultType.Error,
                        query.ResultUrl,
                        "",
                        new Dictionary<string, string>(),
                        knownException.ErrorCode,
                        null,
                        "BankingException"
                    )
                );
            }
            else
            {
                ex.LogWithIssuerState(
                    "Error starting execute query",
                    query,
                    issuer);

                string message =
                    ex.GetFullMessage() + Environment.NewLine + ex.StackTrace;

                observer.OnNext(
                    new Result(
                        query.QueryId,
                        ResultType.Error,
                        query.ResultUrl,
                        "",
                        new Dictionary<string, string>(),
                        "Please be sure that the issuer has been loaded correctly"
                            + Environment.NewLine
                            + message
                    )
                );
            }
        }

        /// <summary>
        /// Cancellation is reported as a normal QueryCompleted result, not as an error.
        /// </summary>
        public static void HandleAsContinuousQueryException(
            this Exception ex,
            Query query,
            Issuer issuer,
            IObserver<IResult> observer
        )
        {
            // OperationCanceledException also covers TaskCanceledException, so every cancellation
            // ends the query with QueryCompleted and is neither logged nor sent as an error.
            if (ex is OperationCanceledException _ex)
            {
                observer.OnNext(
                    new Result(
                        query.QueryId,
                        ResultType.QueryCompleted,
                        query.ResultUrl,
                        "",
                        new Dictionary<string, string>()
                    )
                );
                return;
            }

            var knownException = TryExtractKnownException(ex);
            if (knownException is not null)
            {
                InterfaceProvider
                    .Provide<ILogger>()
                    .WriteCrash(ex, "Known error while executing continuous query");
                observer.OnNext(
                    new Result(
                        query.QueryId,
                        ResultType.Error,
                        query.ResultUrl,
                        "",
                        new Dictionary<string, string>(),
                        knownException.ErrorCode,
                        null,
                        "BankingException"
                    )
                );
            }
            else
            {
                ex.LogWithIssuerState(
                    "Error executing continuous query",
                    query,
                    issuer);

                string message =
                    ex.GetFullMessage() + Environment.NewLine + ex.StackTrace;

                // Unlike the start-up variant, the text carries no hint about issuer loading, only
                // the full message and the stack trace.
                observer.OnNext(
                    new Result(
                        query.QueryId,
                        ResultType.Error,
                        query.ResultUrl,
                        "",
                        new Dictionary<string, string>(),
                        message
                    )
                );
            }
        }

        /// <summary>
        /// Writes one crash entry holding the message, the query serialized with Json.NET and
        /// LogState's issuer summary; the format string separates them with \n rather than
        /// Environment.NewLine.
        /// </summary>
        private static void LogWithIssuerState(
            this Exception ex,
            string message,
            Query query,
            Issuer issuer
        ) =>
            InterfaceProvider
                .Provide<ILogger>()
                .WriteCrash(
                    ex,
                    "{0}\nQuery: {1}\nIssuer state:\n{2}",
                    message,
                    JsonConvert.SerializeObject(query),
                    issuer.LogState()
                );

        /// <summary>
        /// Builds one line per issuer part; only Identification and DataPath print values, the rest
        /// only say available or unavailable. Each probe catches its own exceptions, so one broken
        /// part does not hide the others, and the outer catch covers a failure while combining the
        /// lines. A null issuer yields just "unavailable".
        /// </summary>
        private static string LogState(this Issuer issuer)
        {
            try
            {
                return issuer is not null
                    ? StringExtensions.CombineTexts(
                          Environment.NewLine,
                          new[]
                          {
                              LogValue(nameof(Issuer.Identification), () => issuer.Identification),
                              LogValue(nameof(Issuer.DataPath), () => issuer.DataPath),
                              LogAvailable(nameof(Issuer.Redirection), () => issuer.Redirection),
                              LogAvailable(
                                  nameof(Issuer.Infrastructure),
                                  () => issuer.Infrastructure
                              ),
                              LogAvailable(
                                  "EventStore",
                                  () => issuer.Infrastructure?.GetEventStore()
                              ),
                              LogAvailable(
                                  "ViewsManager",
                                  () => issuer.Infrastructure?.GetViewsManager()
                              ),
                              LogAvailable(
                                  "ViewsManager database",
                                  () => issuer.Infrastructure?.GetViewsManager()?.GetDb()
                              ),
                              LogAvailable(
                                  "ViewsManager LiteDB database",
                                  () => issuer.Infrastructure?.GetViewsManager()?.GetDb()?.Db
                              ),
                              LogAvailable(
                                  "Settings",
                                  () => issuer.Infrastructure?.GetSettings()
                              ),
                              LogAvailable(
                                  "Settings LocalStorage",
                                  () => issuer.Infrastructure?.GetSettings()?.GetLocalStorage()
                              )
                          }
                      )
                    : "unavailable";
            }
            catch (Exception ex)
            {
                return "Cannot log issuer state:"
                    + Environment.NewLine
                    + ex.GetFullMessage()
                    + Environment.NewLine
                    + ex.StackTrace;
            }
        }

        /// <summary>
        /// Reports presence only, never the object: a null result and a throwing getter both read
        /// as unavailable, so a broken accessor looks the same as a missing part.
        /// </summary>
        private static string LogAvailable(this string name, Func<object> accessObjFunc)
        {
            try
            {
                var accessObj = accessObjFunc();
                return $"{name}: " + (accessObj is not null ? "available" : "unavailable");
            }
            catch (Exception)
            {
                return $"{name}: unavailable";
            }
        }

        /// <summary>
        /// Prints the string itself; null and exceptions both become unavailable, for example a
        /// null DataPath gives "DataPath: unavailable".
        /// </summary>
        private static string LogValue(this string name, Func<string> accessObjFunc)
        {
            try
            {
                var accessObj = accessObjFunc();
                return $"{name}: " + (accessObj ?? "unavailable");
            }
            catch (Exception)
            {
                return $"{name}: unavailable";
            }
        }

        /// <summary>
        /// Returns ex when it is a BankingException itself. Otherwise IsExceptionWithCondition is
        /// used as a scanner: the callback stores each BankingException it is given, so the result
        /// is the last one it saw, or null when none.
        /// </summary>
        private static BankingException TryExtractKnownException(this Exception ex)
        {
            if (ex is BankingException bEx)
            {
                return bEx;
            }

            BankingException knownException = null;

            ex.IsExceptionWithCondition(
                _ex =>
                {
                    var isBankingException = _ex is BankingException;
                    if (_ex is BankingException _bEx)
                    {
                        knownException = _bEx;
                    }
                    return isBankingException;
                }
            );

            return knownException;
        }

        /// <summary>
        /// Runs the source with retry delays that grow as (t + 1) * 2 seconds: starting from 0 they
        /// are 2, 6, 14 and 30. A round with timeout 30 is no longer below MaxRetryTimeout (20), so
        /// after four delayed retries the next IssuerRetryingErrorException becomes an Error result
        /// instead.
        /// </summary>
        public static IObservable<IResult> RetryOnErrors(
            this IObservable<IResult> source,
            Query query,
            Issuer issuer,
            CancellationToken token,
            int retryTimeout = 0,
            Exception originalRetryException = null,
            bool initiateRetryingProcedure = true
        ) =>
            Observable.Create<IResult>(observer =>
            {
                return source
                    .HandleNonRetryingErrors(query, issuer, retryTimeout, token)

                    .Catch<IResult, Exception>(
                        ex =>
                        {
                            if (ex is IssuerRetryingErrorException _ex)
                            {
                                if (retryTimeout < MaxRetryTimeout)
                                {
                                    // The new value is both the delay before the next subscription
                                    // and the round marker that HandleNonRetryingErrors checks.
                                    var newRetryTimeout = (retryTimeout + 1) * 2;
                                    InterfaceProvider
                                        .Provide<ILogger>()
                                        .WriteGlobal(
                                            "Retrying query with id {0} in {1} seconds",
                                            query.QueryId,
                                            newRetryTimeout
                                        );

                                    if (initiateRetryingProcedure)
                                    {
                                        // Only the outermost call notifies the issuer, because
                                        // every recursive call passes false; a null issuer skips
                                        // the notification.
                                        issuer?.InitiateRetryingFromQuery(query);
                                    }

                                    // Recursion builds a fresh chain on the same source, so the
                                    // source is subscribed again after the new delay; the
                                    // unwrapped original exception is carried along for the final
                                    // log.
                                    return RetryOnErrors(
                                        source,
                                        query,
                                        issuer,
                                        token,
                                        newRetryTimeout,
                                        _ex.OriginalException,
                                        false
                                    );


                                }
                                else
                                {
                                    // The log records the original exception carried in from the
                                    // previous round, while the result text uses the current
                                    // wrapper's full message and stack trace.
                                    originalRetryException.LogWithIssuerState(
                                        "Error after having retried query",
                                        query,
                                        issuer);

                                    string message =
                                        ex.GetFullMessage() + Environment.NewLine + ex.StackTrace;
                                    return Observable.Return(
                                        new Result(
                                            query.QueryId,
                                            ResultType.Error,
                                            query.ResultUrl,
                                            "",
                                            new Dictionary<string, string>(),
                                            "Error after having retried query" + Environment.NewLine + message
                                        )
                                    );
                                }
                            }
                            else if (ex is TaskCanceledException)
                            {
                                // A cancelled task ends the query with QueryCompleted rather than
                                // an error.
                                return Observable.Return(
                                    new Result(
                                        query.QueryId,
                                        ResultType.QueryCompleted,
                                        query.ResultUrl,
                                        "",
                                        new Dictionary<string, string>()
                                    )
                                );
                            }
                            else
                            {
                                // Every other exception reaches the subscriber unchanged.
                                return Observable.Throw<IResult>(ex);
                            }
                        }
                    )
                    .Subscribe(observer);
            });

        /// <summary>
        /// Seconds NotifyRetry waits after a LiteDB lock-release error before resubscribing; also
        /// the value shown in that log message.
        /// </summary>
        private static int RetryStoreSynchronizationErrorDelay = 5;
        /// <summary>
        /// Bound in seconds for the retry delay: a round whose delay is not below it gives up
        /// instead of retrying.
        /// </summary>
        private static int MaxRetryTimeout = 20;
    }
}
