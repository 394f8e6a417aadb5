/*
 * Adds every item of a sequence to a HashCode in enumeration order. Passing by ref makes the
 * caller's struct accumulate the values.
 */
using System;
using System.Collections.Generic;

namespace Quanotra.Net.Utilities
{
    public static class HashCodeExtensions
    {
        public static void AddRange<T>(this ref HashCode hashCode, IEnumerable<T> items)
        {
            if (items is null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            foreach (var item in items)
            {
                hashCode.Add(item);
            }
        }
    }
}
