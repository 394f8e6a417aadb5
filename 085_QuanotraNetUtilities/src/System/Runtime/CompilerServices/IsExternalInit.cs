using System.ComponentModel;

#if NETSTANDARD2_0 || NETSTANDARD2_1 || NETFRAMEWORK

namespace System.Runtime.CompilerServices
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal static class IsExternalInit
    {
    }
}

#endif
