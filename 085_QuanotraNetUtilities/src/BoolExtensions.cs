/*
 * Throws a caller-supplied exception when a bool is false or true; the caller builds the exception
 * object before the check, whether or not it is thrown.
 */
using System;

namespace Quanotra.Net.Utilities
{
    public static class BoolExtensions
    {
        public static void OnFalseThrow<TEx>(this bool condition, TEx ex)
            where TEx : Exception
        {
            if (!condition)
            {
                throw ex;
            }
        }

        public static void OnTrueThrow<TEx>(this bool condition, TEx ex)
            where TEx : Exception
        {
            if (condition)
            {
                throw ex;
            }
        }
    }
}
