using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;

namespace Quanotra.Banking.Api.Implementation
{
    /// <summary>
    /// Sequence and text helpers the commands and queries share.
    /// </summary>
    internal static class SequenceExtensions
    {
        /// <summary>
        /// Subscribes to this sequence only once the given one has completed.
        /// </summary>
        public static IObservable<T> After<T>(this IObservable<T> source, IObservable<T> first)
            => first.Concat(source);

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
