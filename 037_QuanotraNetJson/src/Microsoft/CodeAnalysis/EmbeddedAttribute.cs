/*
 * Declares an internal marker attribute for classes, structs, enums, interfaces and delegates, not
 * inherited, applied once.
 */
namespace Microsoft.CodeAnalysis {
    [System.AttributeUsage (System.AttributeTargets.Class | System.AttributeTargets.Struct | System.AttributeTargets.Enum | System.AttributeTargets.Interface | System.AttributeTargets.Delegate, Inherited = false, AllowMultiple = false)]
    internal sealed class EmbeddedAttribute : System.Attribute { }
}
