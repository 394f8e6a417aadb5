/*
 * Reports Mono by looking up the Mono.Runtime type without throwing.
 */
using System;

namespace Quanotra
{
    public static class Runtime
    {
        public static bool IsMono()
        {
            return Type.GetType ("Mono.Runtime", false) != null;
        }
    }
}
