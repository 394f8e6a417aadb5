/*
 * Argument guards that throw at once. Both are extension methods, so they also run on a null
 * receiver, as in account.ThrowIfNull(nameof(account)).
 */
namespace Quanotra.Common.Support.Extensions
{
    using System;

    /// <summary>
    /// Argument checks, called as extension methods or statically.
    /// </summary>
    public static class ExceptionThrower
    {
        public static void ThrowIfNull<T>(this T value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        /// <summary>
        /// Throws ArgumentException with the given message when condition returns true for value.
        /// </summary>
        public static void ThrowIf<T>(this T value, Func<T, bool> condition, string message)
        {
            if (condition(value))
            {
                throw new ArgumentException(message);
            }
        }
    }
}
