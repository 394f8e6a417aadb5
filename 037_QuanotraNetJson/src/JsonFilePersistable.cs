using System;

#nullable disable

namespace Quanotra.Net.Json;

/// <summary>
/// This static class provides convenient methods to help implementing the
/// <see cref="IJsonFilePersistable{TItem,TPayload}"/> pattern.
/// </summary>
public static class JsonFilePersistable
{
	/// <summary>
	/// Determines whether the two values indicate that something changed.
	/// </summary>
	/// <param name="a">The value a.</param>
	/// <param name="b">The value b.</param>
	/// <returns>
	///   <c>true</c> if the state changed; otherwise, <c>false</c>.
	/// </returns>
	public static bool HasChanged(object a, object b)
	{
		// Reference equality first covers the same instance and two nulls without calling Equals.
		if (a == b)
		{
			return false;
		}

		// Object.Equals handles a null on either side, so a null snapshot against a non-null state
		// reports a change.
		if (Object.Equals(a, b))
		{
			return false;
		}

		return true;
	}
}
