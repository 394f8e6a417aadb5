using System.Reflection;

namespace Quanotra.Net.Json;

/// <summary>
/// Reads the nullability of types and parameters for <see cref="JsonGenericConverter"/>.
/// </summary>
public static class JsonGenericConverterTypeAnalyzer
{
	/// <summary>A <c>Nullable&lt;T&gt;</c> value type, or a reference parameter annotated as nullable.</summary>
	public static bool IsNullableParameter(ParameterInfo parameter)
	{
		if (parameter.ParameterType.IsValueType)
		{
			return parameter.ParameterType.IsNullableValueType();
		}

		return new NullabilityInfoContext().Create(parameter).WriteState == NullabilityState.Nullable;
	}

	public static bool IsNullableValueType(this Type type)
	{
		return Nullable.GetUnderlyingType(type) is not null;
	}

	/// <summary>Same as <see cref="IsNullableParameter"/>, but a reference parameter without any
	/// annotation counts as nullable too.</summary>
	public static bool HasNullableType(this ParameterInfo parameter)
	{
		if (parameter.ParameterType.IsValueType)
		{
			return parameter.ParameterType.IsNullableValueType();
		}

		return new NullabilityInfoContext().Create(parameter).WriteState != NullabilityState.NotNull;
	}
}
