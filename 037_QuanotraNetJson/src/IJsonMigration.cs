/*
 * Declares migration hooks for reading saved JSON: a strategy looks up, per normalized property
 * name, an argument that can read a value for a property. By default nothing resolves, and reading
 * or naming the parameter throws NotSupportedException.
 */
using System.Reflection;
using System.Text.Json;
using System.Diagnostics.CodeAnalysis;

namespace Quanotra.Net.Json;

/// <summary>
/// Provides method to migrate saved json.
/// </summary>
public interface IMigrationReadArgument
{
	public bool CanRenameParameter => false;
	public string CurrentParameterName => throw new System.NotSupportedException();
	public bool TryRead(ref Utf8JsonReader reader, JsonSerializerOptions options, [NotNullWhen(true)] out PropertyInfo propertyInfo, [NotNullWhen(true)] out object value) => throw new System.NotSupportedException();
}


/// <summary>
/// Provides method to migrate saved json.
/// </summary>
public interface IMigrationStrategy
{
	/// <summary>
	/// Returning false with migration left null lets callers skip migration for every property
	/// unless an implementer overrides this.
	/// </summary>
	public bool TryResolveMigrationReadArgument(string normalizedPropName, [NotNullWhen(true)] out IMigrationReadArgument migration)
	{
		migration = default;
		return false;
	}

	public bool TryResolveMigrationMissingArgument([NotNullWhen(true)] out IMigrationMissingArgument migration)
	{
		migration = default;
		return false;
	}
}
