/*
 * Parses a string into enum T ignoring case, and tests one bit, e.g. BitSet(6, 1) is true since 6
 * is 110 in binary.
 */
using System;

namespace Quanotra.Banking.Base.Extensions
{
    public static class EnumExtensions
    {
        public static T ToEnum<T>(this string value)
            => (T)Enum.Parse(typeof(T), value, true);

        public static bool BitSet(this int flags, int bitPos)
            => ((flags >> bitPos) & 1) == 1;
    }
}
