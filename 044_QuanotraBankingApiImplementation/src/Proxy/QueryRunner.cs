/*
 * Base for query runners: Run turns a query, an issuer and a cancellation token into a result
 * stream; by default it emits nothing and completes at once.
 */
using System;
using System.Threading;
using System.Reactive.Linq;
using Quanotra.Banking.Api.Queries;
using Quanotra.Banking.Api.Results;
using Quanotra.Banking.Api.Implementation.Issuers;

namespace Quanotra.Banking.Api.Implementation.Proxy
{
    internal abstract class QueryRunner
    {
        public virtual IObservable<IResult> Run(IQuery query, Issuer issuer, CancellationToken token)
        {
            return Observable.Empty<IResult>();
        }
    }
}
