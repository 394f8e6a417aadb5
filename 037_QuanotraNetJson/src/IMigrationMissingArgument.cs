using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace Quanotra.Net.Json;

/// <summary>
/// Supplies a value for a constructor argument that the saved json does not hold.
/// </summary>
public interface IMigrationMissingArgument
{
	bool TryMapMissingArgument(ParameterInfo parameter, [NotNullWhen(true)] out object value);
}
