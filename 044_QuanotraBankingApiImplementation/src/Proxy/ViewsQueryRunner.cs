/*
 * Turns a views query into a stream of results for its issuer. A plain query runs once, emitting
 * each record as Data and then QueryCompleted. A change query first emits the current records
 * followed by EndInitials, then each live change of the table from the views manager as a Changes
 * result. The one-shot parts are wrapped by RetryOnErrors. The change feed instead reports its own
 * errors through QueryExtensions and then completes.
 */
using System;
using System.Reactive.Linq;
using Quanotra.Banking.Api.Results;
using Quanotra.Banking.Api.Queries;
using System.Threading;
using Quanotra.Banking.Api.Implementation.Issuers;
using Quanotra.Banking.Api.Implementation.Queries;
using Quanotra.Banking.Api.Implementation.Results;
using Quanotra.Banking.Infrastructure;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Storage.Extensions;
using System.Reactive.Disposables;
using Newtonsoft.Json.Linq;
using LiteDB;
using System.Linq;
using System.Threading.Tasks;
using Quanotra.Banking.Api.Implementation.Proxy;
using System.Collections.Generic;

namespace Quanotra.Banking.Api.Implementation.Proxy
{
  internal class ViewsQueryRunner : QueryRunner
  {
    public override IObservable<IResult> Run(IQuery query, Issuer issuer, CancellationToken token)
    => Observable.Create<IResult>(observer =>
    {
      var viewQuery = query as ViewsQuery;

      // The cast gives null for any other query type. The Changes flag selects the continuous path
      // over the one-shot one.
      return viewQuery.Changes.ToValue() ?
              this.RunChanges(viewQuery, issuer, token).Subscribe(observer) :
              this.RunQuery(viewQuery, issuer, token).Subscribe(observer);
    });

    private IObservable<IResult> RunQuery(ViewsQuery query, Issuer issuer, CancellationToken token)
    => Observable.Create<IResult>(observer =>
    {
      // The query runs synchronously during subscription, on the subscriber's thread. Any
      // exception, including the parameter checks in CompileAndRun, is passed to OnError, where
      // RetryOnErrors receives it.
      try
      {
        // A reattached query skips rerunning the data and only signals QueryCompleted.
        if (!query.Reattached.ToValue())
        {
          var result = query.CompileAndRun(issuer.Infrastructure.GetViewsManager().GetDb());
          this.DispatchResults(observer, query, result);
        }

        observer.OnNext(new Result(query.QueryId, ResultType.QueryCompleted, query.ResultUrl, "", new Dictionary<string, string>(), null));
        observer.OnCompleted();
      }
      catch (Exception e)
      {
        observer.OnError(e);
      }

      return Disposable.Empty;
    })
    .RetryOnErrors(query, issuer, token);

    /// <summary>
    /// Change notifications are held until the current view has completed, so initial records
    /// come before any change.
    /// </summary>
    private IObservable<IResult> RunChanges(ViewsQuery query, Issuer issuer, CancellationToken token)
      => this.GetViewChanges(query, issuer, token)
             .After(this.GetCurrentView(query, issuer, token));

    private IObservable<IResult> GetCurrentView(ViewsQuery query, Issuer issuer, CancellationToken token)
      => Observable.Create<IResult>(observer =>
      {
        // Running on the thread pool lets subscription return at once. The Disposable.Empty
        // returned below does not stop this work.
        Task.Run(() =>
        {
          try
          {
            if (!query.Reattached.ToValue())
            {
              var result = query.CompileAndRun(issuer.Infrastructure.GetViewsManager().GetDb());

              // Null means no initial records were requested, so no EndInitials marker is sent
              // either.
              if (result != null)
              {
                this.DispatchResults(observer, query, result);
                observer.OnNext(new Result(query.QueryId, ResultType.EndInitials, query.ResultUrl, "", new Dictionary<string, string>(), null));
              }
            }
            
            // Completing even when nothing was sent is what releases the held change notifications
            // described on RunChanges.
            observer.OnCompleted();
          }
          catch (Exception e)
          {
            observer.OnError(e);
          }
        });

        return Disposable.Empty;
      })
      .RetryOnErrors(query, issuer, token);

    private IObservable<IResult> GetViewChanges(ViewsQuery query, Issuer issuer, CancellationToken token)
      => Observable.Create<IResult>(observer =>
       {
         try
         {
           // The changes subscription itself is returned, so disposing the result stops the feed.
           // The Disposable.Empty at the end is reached only after an exception here.
           return issuer.Infrastructure.GetViewsManager().Changes(query.Table, token)
                      .Subscribe(change =>
                      {
                        // The tuple supplies the text and the headers, which become an empty
                        // dictionary when null, plus two further values passed straight into the
                        // result.
                        observer.OnNext(new Result(query.QueryId, ResultType.Changes, query.ResultUrl, change.Item1, change.Item2 ?? new Dictionary<string, string>(), null, change.Item3, change.Item4));
                      },
                      ex =>
                      {
                        // Errors become results, and then the stream completes, so subscribers
                        // never see OnError from the feed.
                        QueryExtensions.HandleAsContinuousQueryException(ex, query, issuer, observer);
                        observer.OnCompleted();
                      },
                      () =>
                      {
                        observer.OnCompleted();
                      });
         }
         catch (Exception e)
         {
           QueryExtensions.HandleAsQueryUnknownException(e, query, issuer, observer);
           observer.OnCompleted();
         }
         
         return Disposable.Empty;
       });

    /// <summary>
    /// Each record is sent as its ToString text in the payload. ToList materialises the whole
    /// result set before the first emission.
    /// </summary>
    private void DispatchResults(IObserver<IResult> observer, ViewsQuery query, IEnumerable<object> results)
      => results.ToList()
                .ForEach(result => observer.OnNext(
                  new Result(query.QueryId, ResultType.Data, query.ResultUrl, "", new Dictionary<string, string>(), result.ToString())
                    ));
  }
}
