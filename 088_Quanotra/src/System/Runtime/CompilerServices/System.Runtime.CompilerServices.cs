using System;

namespace System.Runtime.CompilerServices
{
    // 
    // Summary:
    //     Specifies that a type or member returns a read-only reference.
    internal sealed class IsReadOnlyAttribute : Attribute
    {
        // 
        // Summary:
        //     Initializes a new instance of the System.Runtime.CompilerServices.IsReadOnlyAttribute
        //     class.
        public IsReadOnlyAttribute()
        {
        }
    }
}
