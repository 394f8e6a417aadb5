#nullable disable

namespace Quanotra.Net.Json;

/// <summary>
/// Persists a <see cref="IJsonFilePersistable{T}"/> instance to a JSON file.
/// </summary>
/// <typeparam name="T">The type of the persisted item.</typeparam>
public class JsonFilePersistence<T> : JsonFilePersistence<T, T>
	where T : class, IJsonFilePersistable<T, T>
{
	/// <param name="current">The instance to persist.</param>
	/// <param name="path">The path to the JSON persistence file.</param>
	/// <param name="jsonSupport">The json serialisation support.</param>
	public JsonFilePersistence(T current, string path, IJsonSupport jsonSupport)
		: base(current, path, jsonSupport)
	{
	}

}
