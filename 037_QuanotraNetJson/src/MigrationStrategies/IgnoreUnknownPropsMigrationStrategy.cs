/*
 * Answers every unknown property name with one shared reader, which consumes the property's value
 * and produces no argument, so the value is dropped.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text.Json;

namespace Quanotra.Net.Json.MigrationStrategies;

/// <summary>
/// Skips the properties of the saved json that the type no longer has.
/// </summary>
public sealed class IgnoreUnknownPropsMigrationStrategy : IMigrationStrategy
{
	public bool TryResolveMigrationReadArgument(string normalizedPropName, [NotNullWhen(true)] out IMigrationReadArgument migration)
	{
		// Resolution succeeds for every name.
		migration = SkipValue.Instance;
		return true;
	}

	private sealed class SkipValue : IMigrationReadArgument
	{
		public static readonly SkipValue Instance = new SkipValue();

		public bool TryRead(ref Utf8JsonReader reader, JsonSerializerOptions options, [NotNullWhen(true)] out PropertyInfo propertyInfo, [NotNullWhen(true)] out object value)
		{
			// Read moves from the property name to its value, and Skip then passes over the whole
			// value, nested objects or arrays included; returning false tells the caller no
			// argument was produced.
			reader.Read();
			reader.Skip();
			propertyInfo = null;
			value = null;
			return false;
		}
	}
}
