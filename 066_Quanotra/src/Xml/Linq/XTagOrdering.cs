/*
 * Stores a registered ordering of TValue values per TKey and returns it, or
 * EnumEx.GetValues<TValue>() when none was registered. The non-generic class only forwards its
 * type arguments to the generic class, whose static table exists once per TKey/TValue pair.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Quanotra.Xml.Linq
{
    public static class XTagOrdering
    {
        #region Public Methods

        public static void Register<TKey, TValue>(TKey key, params TValue[] orderedValues)
            where TKey : struct
            where TValue : struct
        {
            XTagOrdering<TKey, TValue>.Register(key, orderedValues);
        }

        public static IEnumerable<TValue> GetOrderedValues<TKey, TValue>(TKey key)
            where TKey : struct
            where TValue : struct
        {
            return XTagOrdering<TKey, TValue>.GetOrderedValues(key);
        }

        #endregion

    }

    public static class XTagOrdering<TKey, TValue>
        where TKey : struct
        where TValue : struct
    {
        #region Public Methods

        public static void Register(TKey key, params TValue[] orderedValues)
        {
            // TryAdd keeps the first array registered for a key and ignores later ones; the array
            // is stored as passed, not copied.
            table.TryAdd(key, orderedValues);
        }

        public static IEnumerable<TValue> GetOrderedValues(TKey key)
        {
            TValue[] orderedValues;

            if (table.TryGetValue(key, out orderedValues))
            {
                return orderedValues;
            }

            return EnumEx.GetValues<TValue>();
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// ConcurrentDictionary allows registrations and lookups from several threads.
        /// </summary>
        private static readonly ConcurrentDictionary<TKey, TValue[]> table
            = new ConcurrentDictionary<TKey, TValue[]>();

        #endregion
    }
}
