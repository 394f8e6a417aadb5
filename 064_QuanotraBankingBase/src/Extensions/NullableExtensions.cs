/*
 * Normalizes empty-like values: a null bool? reads as false, DateTime.MinValue becomes null, and
 * blank or whitespace-only strings become null.
 */
using System;

namespace Quanotra.Banking.Base.Extensions
{
    public static class NullableExtensions
    {
        public static bool ToValue(this bool? nullable)
            => nullable.HasValue ? nullable.Value : false;

        public static DateTime? ToNullable(this DateTime date)
            => date.Equals(DateTime.MinValue) ? null : (DateTime?)date;

        public static string EnsureNull(this string text)
            => string.IsNullOrWhiteSpace(text) ? null : text;
    }
}
