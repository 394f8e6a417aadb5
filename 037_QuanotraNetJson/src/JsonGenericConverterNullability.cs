namespace Quanotra.Net.Json;

/// <summary>
/// How <see cref="JsonGenericConverter"/> treats JSON nulls.
/// </summary>
public enum JsonGenericConverterNullability
{
	/// <summary>A null only goes into a parameter annotated as nullable.</summary>
	Strict,

	/// <summary>A null is accepted anywhere.</summary>
	Relaxed,

	/// <summary>For code compiled without nullable annotations: a reference parameter with no
	/// annotation accepts null.</summary>
	NoNullableAnnotation,
}
