/*
 * Reads a value from one JSON string through a parse delegate and writes it back through a format
 * delegate, both as a value and as a dictionary key.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Quanotra.Net.Json;

/// <summary>
/// Converts a type that is written as a single JSON string, through a parser and a formatter.
/// </summary>
public class JsonSimpleTypeConverter<T> : JsonConverter<T>
{
	public JsonSimpleTypeConverter(Func<string, T> parse, Func<T, string> format = null)
	{
		this.parse = parse ?? throw new ArgumentNullException(nameof(parse));
		// Without a formatter ToString is used, and a null value formats to a null string.
		this.format = format ?? (value => value?.ToString());
	}

	public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
	{
		// GetString gives null for a JSON null and throws for a non-string token such as a number,
		// so parse sees only strings or null.
		return this.parse(reader.GetString());
	}

	public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
	{
		writer.WriteStringValue(this.format(value));
	}

	public override T ReadAsPropertyName(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
	{
		return this.parse(reader.GetString());
	}

	public override void WriteAsPropertyName(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
	{
		writer.WritePropertyName(this.format(value));
	}

	private readonly Func<string, T> parse;
	private readonly Func<T, string> format;
}
