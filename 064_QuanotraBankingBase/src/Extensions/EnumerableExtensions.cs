/*
 * Adds LINQ-style helpers: key-based distinct, except and intersect, and splitting a sequence into
 * batches by a condition, by size or by runs of equal keys. ExceptBy and IntersectBy share
 * OperationBy, which applies the set operation to projected keys and then filters the source by
 * the keys that remain. Chunkify and ChunkBy stream over one shared source enumerator. ChunkBy
 * also buffers each group in a linked list of ChunkItem nodes, so a group stays readable after the
 * outer loop moves on.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Banking.Base.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Shallow copy into a dictionary that uses the default key comparer, so a case-insensitive
        /// comparer on the source is not carried over.
        /// </summary>
        public static Dictionary<string, T> Duplicate<T>(this Dictionary<string, T> dict)
        {
            var result = new Dictionary<string, T>();
            foreach (var key in dict.Keys)
            {
                result[key] = dict[key];
            }
            return result;
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T, int> action)
        {
            var index = 0;
            foreach (var element in source)
            {
                action(element, index++);
            }
        }
        
        public static IEnumerable<T> Ensure<T>(this IEnumerable<T> source)
            => source ?? new List<T>();

        /// <summary>
        /// Keeps the first element for each key, in order of first appearance.
        /// </summary>
        public static IEnumerable<T> DistinctifyBy<T, I>(this IEnumerable<T> source, Func<T, I> subfieldFunc)
            => source
                .GroupBy(s => subfieldFunc(s))
                .Select(group => group.First())
                ;

        public static IEnumerable<T> ExceptBy<T, I>(this IEnumerable<T> source, IEnumerable<T> second, Func<T, I> subfieldFunc)
            => source
                .OperationBy(second, subfieldFunc, (s1, s2) => s1.Except(s2))
                ;

        public static IEnumerable<T> IntersectBy<T, I>(this IEnumerable<T> source, IEnumerable<T> second, Func<T, I> subfieldFunc)
            => source
                .OperationBy(second, subfieldFunc, (s1, s2) => s1.Intersect(s2))
                ;

        /// <summary>
        /// Each element that matches the condition opens a new batch, except at the start. Example:
        /// the condition x == 0 on 0,1,0,2 gives [0,1] and [0,2]. An empty source yields nothing.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> Split<T>(this IEnumerable<T> source, Func<T, bool> splitCondition)
        {
            var batch = new List<T>();
            foreach (var element in source)
            {
                if (splitCondition(element) && batch.Count > 0)
                {
                    yield return batch;
                    batch = new List<T>();
                }
                batch.Add(element);
            }
            if (batch.Count > 0)
            {
                yield return batch;
            }
        }

        /// <summary>
        /// Every batch reads from the shared enumerator, so each must be fully enumerated before
        /// the next is requested. Example: 1..5 with size 2 gives [1,2], [3,4], [5]. If a batch is
        /// skipped, the outer loop advances by one element only.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> Chunkify<T>(this IEnumerable<T> source, int batchSize)
        {
            using (var enumerator = source.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    yield return YieldBatchElements(enumerator, batchSize - 1);
                }
            }
        }

        /// <summary>
        /// Groups runs of adjacent elements with equal keys, so keys A,A,B,A give A(2), B(1), A(1).
        /// Before a new group starts, the previous one is copied to its end. This leaves the source
        /// on the first element of the next run, and the loop stops once that copying exhausts the
        /// source.
        /// </summary>
        public static IEnumerable<IGrouping<TKey, TSource>> ChunkBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, IEqualityComparer<TKey> comparer)
        {
            var enumerator = source.GetEnumerator();
            if (!enumerator.MoveNext())
            {
                yield break;
            }
            ChunkGroup<TKey, TSource> g;
            do
            {
                var key = keySelector(enumerator.Current);
                g = new ChunkGroup<TKey, TSource>(key, enumerator, value => comparer.Equals(key, keySelector(value)));
                yield return g;
            }
            while (!g.CopyAllChunkElements());
        }

        /// <summary>
        /// Only keys are compared, and then every source item whose key remains is kept, so
        /// duplicates survive. Example: source keys 1,1,2 with second keys 2 in ExceptBy gives both
        /// items keyed 1.
        /// </summary>
        private static IEnumerable<T> OperationBy<T, I>(this IEnumerable<T> source, IEnumerable<T> second, Func<T, I> subfieldFunc, Func<IEnumerable<I>, IEnumerable<I>, IEnumerable<I>> operationFunc)
        {
            var i1 = source.Select(s => subfieldFunc(s));
            var i2 = second.Select(s => subfieldFunc(s));
            var result = operationFunc(i1, i2).ToList();

            return source
                .Where(s => result.Contains(subfieldFunc(s)))
                .ToList()
                ;
        }

        /// <summary>
        /// The caller has already positioned source.Current, so only batchSize further elements are
        /// read.
        /// </summary>
        private static IEnumerable<T> YieldBatchElements<T>(IEnumerator<T> source, int batchSize)
        {
            yield return source.Current;
            for (var i = 0; i < batchSize && source.MoveNext(); i++)
            {
                yield return source.Current;
            }
        }

        /// <summary>
        /// tail is the last copied node, or null once the group has ended. m_Lock stops copying by
        /// the group's own enumerator and by CopyAllChunkElements from interleaving.
        /// </summary>
        private class ChunkGroup<TKey, TSource> : IGrouping<TKey, TSource>
        {
            private readonly TKey key;
            private IEnumerator<TSource> enumerator;
            private Func<TSource, bool> predicate;
            private readonly ChunkItem head;
            private ChunkItem tail;
            internal bool IsLastSourceElement;
            private readonly object m_Lock = new object();

            public ChunkGroup(TKey key, IEnumerator<TSource> enumerator, Func<TSource, bool> predicate)
            {
                this.key = key;
                this.enumerator = enumerator;
                this.predicate = predicate;
                head = new ChunkItem(enumerator.Current);
                tail = head;
            }

            private bool DoneCopyingChunk => tail == null;

            /// <summary>
            /// A failed predicate leaves the source on the next group's first element. Dropping the
            /// enumerator and predicate marks the group finished, and since no node is appended,
            /// tail becomes null.
            /// </summary>
            private void CopyNextChunkElement()
            {
                IsLastSourceElement = !enumerator.MoveNext();
                if (IsLastSourceElement || !predicate(enumerator.Current))
                {
                    enumerator = null;
                    predicate = null;
                }
                else
                {
                    tail.Next = new ChunkItem(enumerator.Current);
                }

                tail = tail.Next;
            }

            internal bool CopyAllChunkElements()
            {
                while (true)
                {
                    lock (m_Lock)
                    {
                        if (DoneCopyingChunk)
                        {
                            return IsLastSourceElement;
                        }

                        CopyNextChunkElement();
                    }
                }
            }

            public TKey Key
            {
                get
                {
                    return key;
                }
            }

            /// <summary>
            /// Yields from the buffer. On reaching the last copied node, it first pulls one more
            /// element from the source.
            /// </summary>
            public IEnumerator<TSource> GetEnumerator()
            {
                var current = head;
                while (current != null)
                {
                    yield return current.Value;
                    lock (m_Lock)
                    {
                        // If MoveNext has not been called again since we
                        // yielded the value, do it now.
                        if (current == tail)
                        {
                            CopyNextChunkElement();
                        }
                    }
                    current = current.Next;
                }
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            private class ChunkItem
            {
                public readonly TSource Value;
                public ChunkItem Next;

                public ChunkItem(TSource value)
                {
                    Value = value;
                }
            }
        }
    }
}
