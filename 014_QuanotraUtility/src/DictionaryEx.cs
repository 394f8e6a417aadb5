/*
 * Chainable extension methods that write entries into a Dictionary in place and return the same
 * dictionary.
 */
using System.Collections.Generic;

namespace Quanotra.Utility
{
    public static class DictionaryEx
    {
        public static Dictionary<T, X> AddRange<T, X>(this Dictionary<T, X> main, Dictionary<T, X> append)
        {
            foreach (var p in append)
            {
                // Indexer assignment means keys already in main take the value from append instead
                // of throwing.
                main[p.Key] = p.Value;
            }

            return main;
        }

        public static Dictionary<T, X> Update<T, X>(this Dictionary<T, X> main, T key, X newValue)
        {
            // Remove returns false without throwing when the key is missing.
            main.Remove(key);
            main[key] = newValue;
            return main;
        }
    }
}
