using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Quanotra.Banking.Api.Implementation
{
    /// <summary>
    /// Sequence and text helpers the commands and queries share.
    /// </summary>
    internal static class SequenceExtensions
    {
        /// <summary>
        /// Sends the given sequence first, then this one. This sequence is listened to from the
        /// start and what it sends meanwhile is held until the given one has completed; with a key,
        /// an item whose key the given sequence has already sent is not sent again.
        /// </summary>
        public static IObservable<T> After<T>(this IObservable<T> source, IObservable<T> first, Func<T, object> key = null)
            => Observable.Create<T>(observer =>
            {
                var gate = new object();
                var sent = new HashSet<object>();
                var held = new List<Notification<T>>();
                void Send(Notification<T> notification)
                {
                    if (notification.Kind != NotificationKind.OnNext || key == null || !sent.Contains(key(notification.Value)))
                    {
                        notification.Accept(observer);
                    }
                }
                var running = source.Materialize().Subscribe(notification =>
                {
                    lock (gate)
                    {
                        if (held != null)
                        {
                            held.Add(notification);
                        }
                        else
                        {
                            Send(notification);
                        }
                    }
                });
                var stored = first.Subscribe(
                    item => { lock (gate) { if (key != null) sent.Add(key(item)); observer.OnNext(item); } },
                    error => { lock (gate) { running.Dispose(); observer.OnError(error); } },
                    () => { lock (gate) { held.ForEach(Send); held = null; } });
                return new CompositeDisposable(running, stored);
            });

        /// <summary>
        /// Drops the trailing elements that match the predicate.
        /// </summary>
        public static IEnumerable<T> SkipLastWhile<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            var list = source.ToList();
            var count = list.Count;
            while (count > 0 && predicate(list[count - 1]))
            {
                count--;
            }
            return list.Take(count);
        }

        /// <summary>
        /// Reads a list such as "1,2,5" or "1-3,7" into numbers; a malformed part throws.
        /// </summary>
        public static IEnumerable<int> ParseAsPageNumbers(this string text)
            => text.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .SelectMany(part =>
                {
                    var bounds = part.Split('-');
                    var first = int.Parse(bounds[0], CultureInfo.InvariantCulture);
                    var last = bounds.Length > 1 ? int.Parse(bounds[1], CultureInfo.InvariantCulture) : first;
                    return Enumerable.Range(first, last - first + 1);
                })
                .ToList();
    }
}
