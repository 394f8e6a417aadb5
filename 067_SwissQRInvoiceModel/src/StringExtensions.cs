/*
 * Small sequence helpers used by the model parsing code.
 */
using System.Collections.Generic;
using System.Linq;

namespace SwissQRInvoice.Model
{
    public static class StringExtensions
    {
        /// <summary>
        /// Groups items into consecutive lists of the given size, the last one shorter, e.g. 5
        /// items by 2 give lists of 2, 2 and 1; the grouping runs at once because of the final
        /// ToList.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> ChunkBy<T>(this IEnumerable<T> source, int size)
        {
            return source
                .Select((x, i) => new { Index = i, Value = x })
                .GroupBy(x => x.Index / size)
                .Select(x => x.Select(v => v.Value).ToList())
                .ToList();
        }

        public static string Join(this IEnumerable<string> source, string link)
        {
            // Aggregate without a seed throws InvalidOperationException on an empty sequence; a
            // single item comes back unchanged.
            return source.Aggregate((result, chunk) => result + link + chunk);
        }

        public static string Concat(this IEnumerable<char> source)
        {
            return string.Concat(source);
        }
    }
}
