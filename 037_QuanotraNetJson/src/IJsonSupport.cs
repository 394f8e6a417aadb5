using System.Text.Json;

namespace Quanotra.Net.Json;

/// <summary>
/// The serializer and deserializer options used to write and read JSON.
/// </summary>
public interface IJsonSupport
{
	JsonSerializerOptions SerializerOptions { get; }

	JsonSerializerOptions DeserializerOptions { get; }
}
