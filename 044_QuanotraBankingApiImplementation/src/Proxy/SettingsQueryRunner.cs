/*
 * Answers a settings query for one field through the issuer's settings. Run casts the query to
 * SettingsQuery and picks either the one-shot GetValue, which sends a Data result and then
 * QueryCompleted, or change mode, where RunCurrentValue's optional initial value is combined
 * through After with the GetValueChanges stream. The one-shot and initial-value paths go through
 * RetryOnErrors, so their failures are classified and retried; failures in the change stream are
 * turned into results and the stream completes.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading;
using Quanotra.Banking.Api.Implementation.Issuers;
using Quanotra.Banking.Api.Implementation.Queries;
using Quanotra.Banking.Api.Implementation.Results;
using Quanotra.Banking.Api.Queries;
using Quanotra.Banking.Api.Results;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Storage.Log;
using Quanotra.Banking.Base;

namespace Quanotra.Banking.Api.Implementation.Proxy
{
    internal class SettingsQueryRunner : QueryRunner
    {
        public override IObservable<IResult> Run(
            IQuery query,
            Issuer issuer,
            CancellationToken token
        ) =>
            Observable.Create<IResult>((observer) =>
            {
                var _query = query as SettingsQuery;
                // Changes mode streams updates after the initial value; otherwise a single value
                // is sent, followed by QueryCompleted.
                return (_query.Changes.ToValue() ? RunChanges(_query, issuer, token) : GetValue(_query, issuer, token))
                    .Subscribe(observer);
            });

        /// <summary>
        /// Reads the field once; work happens synchronously inside the subscription, and every
        /// failure goes to OnError for RetryOnErrors to classify.
        /// </summary>
        IObservable<IResult> GetValue(
            SettingsQuery query,
            Issuer issuer,
            CancellationToken token
        ) =>
            Observable.Create<IResult>(observer =>
            {
                try
                {
                    // A null, empty or whitespace field is rejected; the exception is thrown
                    // inside the try, so it takes the same error path as a settings failure.
                    if (string.IsNullOrWhiteSpace(query.Field))
                    {
                        throw new ArgumentException(
                            $"{nameof(query.Field)} should not be null in settings query"
                        );
                    }

                    var value = issuer.Infrastructure.GetSettings().Get(query.Field, true);

                    observer.OnNext(
                        new Result(
                            query.QueryId,
                            ResultType.Data,
                            query.ResultUrl,
                            "",
                            new Dictionary<string, string>(),
                            value
                        )
                    );
                    // QueryCompleted is sent as a result before OnCompleted so the consumer sees
                    // an explicit end of the query.
                    observer.OnNext(
                        new Result(
                            query.QueryId,
                            ResultType.QueryCompleted,
                            query.ResultUrl,
                            "",
                            new Dictionary<string, string>()
                        )
                    );
                    observer.OnCompleted();
                }
                catch (Exception ex)
                {
                    observer.OnError(ex);
                }

                // Everything has already run when Create returns, so there is nothing to cancel on
                // disposal.
                return System.Reactive.Disposables.Disposable.Empty;
            })
            .RetryOnErrors(query, issuer, token);

        /// <summary>
        /// Change mode: GetValueChanges is ordered after RunCurrentValue through After, and only
        /// RunCurrentValue is covered by RetryOnErrors.
        /// </summary>
        IObservable<IResult> RunChanges(
            SettingsQuery query,
            Issuer issuer,
            CancellationToken token
        ) =>
                GetValueChanges(query, issuer, token)
                .After(RunCurrentValue(query, issuer, token))
        ;


        IObservable<IResult> RunCurrentValue(
            SettingsQuery query,
            Issuer issuer,
            CancellationToken token
        ) =>
            Observable.Create<IResult>(observer =>
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(query.Field))
                    {
                        throw new ArgumentException(
                            $"{nameof(query.Field)} should not be null in settings query"
                        );
                    }

                    // The initial value is sent only for a fresh query that asks for initials; a
                    // reattached query or one without IncludeInitials gets no results here and
                    // just completes.
                    if (query.Reattached.ToValue() == false && query.IncludeInitials.ToValue())
                    {
                        var value = issuer.Infrastructure.GetSettings().Get(query.Field, true);

                        observer.OnNext(
                            new Result(
                                query.QueryId,
                                ResultType.Data,
                                query.ResultUrl,
                                "",
                                new Dictionary<string, string>(),
                                value
                            )
                        );
                        // EndInitials, not QueryCompleted, marks the end of the initial block,
                        // because change results follow on the same query.
                        observer.OnNext(
                            new Result(
                                query.QueryId,
                                ResultType.EndInitials,
                                query.ResultUrl,
                                "",
                                new Dictionary<string, string>()
                            )
                        );
                    }

                    // Completion here only ends the initial part; the query keeps running through
                    // the change stream.
                    observer.OnCompleted();
                }
                catch (Exception ex)
                {
                    observer.OnError(ex);
                }

                return System.Reactive.Disposables.Disposable.Empty;
            })
            .RetryOnErrors(query, issuer, token);

        /// <summary>
        /// Not wrapped in RetryOnErrors: errors become result messages and the stream ends rather
        /// than being retried.
        /// </summary>
        IObservable<IResult> GetValueChanges(
            SettingsQuery query,
            Issuer issuer,
            CancellationToken token
        ) =>
            Observable.Create<IResult>(observer =>
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(query.Field))
                    {
                        throw new ArgumentException(
                            $"{nameof(query.Field)} should not be null in settings query"
                        );
                    }

                    // Maps each change tuple (id, tags, old value, new value) to a Changes result;
                    // null tags become an empty dictionary and the message is null.
                    void OnNext(
                        string id,
                        Dictionary<string, string> tags,
                        string oldValue,
                        string value
                    )
                    {
                        observer.OnNext(
                            new Result(
                                query.QueryId,
                                ResultType.Changes,
                                query.ResultUrl,
                                id,
                                tags ?? new(),
                                null,
                                oldValue,
                                value
                            )
                        );
                    }
                    // A stream error becomes one result (QueryCompleted on cancellation, Error
                    // otherwise) and the stream completes, so the subscriber never gets OnError
                    // from this path.
                    void OnError(Exception ex)
                    {
                        ex.HandleAsContinuousQueryException(query, issuer, observer);
                        observer.OnCompleted();
                    }

                    void OnCompleted()
                    {
                        observer.OnCompleted();
                    }

                    // Returning the settings subscription lets disposal of the query unsubscribe
                    // from Changes; the token is also handed to Changes.
                    return issuer
                        .Infrastructure.GetSettings()
                        .Changes(query.Field, token)
                        .Subscribe((change) => OnNext(change.Item1, change.Item2, change.Item3, change.Item4), OnError, OnCompleted);
                }
                catch (Exception ex)
                {
                    // A synchronous failure, such as a blank field or a settings call that throws,
                    // is reported as an Error result with the issuer-loading hint and the stream
                    // completes.
                    ex.HandleAsQueryUnknownException(query, issuer, observer);
                    observer.OnCompleted();
                }
                // Reached only after the catch, where no subscription was made, so an empty
                // disposable is enough.
                return System.Reactive.Disposables.Disposable.Empty;
            });
    }
}
