/*
 * Turns an issuer's status stream into completion signals: NotifyIsStarted emits one Unit at the
 * first "Started" status and completes, while NotifyIsDisposed emits nothing and completes once
 * "Disposed" appears.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace Quanotra.Banking.Api.Implementation.Issuers
{
    internal static class IssuerExtensions
    {
        public static IObservable<Unit> NotifyIsStarted(this Issuer issuer)
        {
            return issuer
                .GetStatuses()
                .Where(status => status == "Started")
                .Take(1)
                .Select(_ => Unit.Default);
        }

        public static IObservable<Unit> NotifyIsDisposed(this Issuer issuer)
        {
            return issuer
                .GetStatuses()
                .TakeWhile(status => status != "Disposed")
                .Where(_ => false)
                .Select(_ => Unit.Default);
        }
    }
}
