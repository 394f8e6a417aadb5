/*
 * Runs an action on each element of any sequence, in enumeration order.
 */
using System.Collections.Generic;
using System;

namespace Quanotra.Utility
{
    public static class EnumerableEx
    {
        public static void ForEachFiles<T>(this IEnumerable<T> collection, Action<T> action)
        {
            foreach (var item in collection)
                action(item);
        }
    }
}
