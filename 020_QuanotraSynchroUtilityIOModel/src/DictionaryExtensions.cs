/*
 * Merges one dictionary into another in place and returns the target so calls can be chained.
 */
using System;
using System.Collections.Generic;

namespace Quanotra.Synchro.Utility.IO.Model
{
    public static class DictionaryExtensions
    {
        public static Dictionary<TKey, TValue> AddRange<TKey, TValue>(
            this Dictionary<TKey, TValue> main,
            IDictionary<TKey, TValue> append)
        {
            if (main is null)
            {
                throw new ArgumentNullException(nameof(main));
            }

            if (append is null)
            {
                return main;
            }

            foreach (var pair in append)
            {
                // The indexer overwrites existing keys, so on duplicates the value from append
                // wins; a null append leaves main unchanged.
                main[pair.Key] = pair.Value;
            }

            return main;
        }
    }
}
