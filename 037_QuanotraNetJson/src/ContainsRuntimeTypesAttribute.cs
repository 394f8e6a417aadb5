#nullable disable

namespace Quanotra.Net.Json;

/// <summary>The <see cref="ContainsRuntimeTypesAttribute"/> type indicates that the code
/// requires runtime access to the types of the assembly.</summary>
[System.AttributeUsage(System.AttributeTargets.Assembly)]
public sealed class ContainsRuntimeTypesAttribute : System.Attribute
{
	/// <summary>Initializes a new instance of the <see cref=" ContainsRuntimeTypesAttribute"/> class.</summary>
	public ContainsRuntimeTypesAttribute()
	{
	}
}
