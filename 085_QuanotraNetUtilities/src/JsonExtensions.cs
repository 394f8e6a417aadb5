/*
 * Converts System.Text.Json documents and elements into Newtonsoft JObject values by writing them
 * to an in-memory UTF-8 buffer and reparsing that text. It also serializes objects into a
 * JsonDocument, or into a JsonElement that outlives its document.
 */
using System;
using System.IO;
using System.Text.Json;
using Newtonsoft.Json.Linq;

namespace Quanotra.Net.Utilities;

public static class JsonExtensions
{
    /// <summary>
    /// Projects a JsonDocument object into a JObject.
    /// </summary>
    public static JObject ToJObject(this JsonDocument jsonDocument)
    {
        if (jsonDocument is null)
        {
            throw new ArgumentNullException(nameof(jsonDocument));
        }

        using var stream = new MemoryStream();
        using var utf8JsonWriter = new Utf8JsonWriter(stream, new JsonWriterOptions());
        jsonDocument.WriteTo(utf8JsonWriter);
        // Utf8JsonWriter buffers its output, so the flush must come before ToArray or the stream
        // may hold incomplete JSON.
        utf8JsonWriter.Flush();
        // JObject.Parse throws when the root is not a JSON object, such as an array or a number.
        return JObject.Parse(System.Text.Encoding.UTF8.GetString(stream.ToArray()));
    }

    /// <summary>
    /// Projects a JsonElement object into a JObject.
    /// </summary>
    public static JObject ToJObject(this JsonElement jsonElement)
    {
        using var stream = new MemoryStream();
        using var utf8JsonWriter = new Utf8JsonWriter(stream, new JsonWriterOptions());
        jsonElement.WriteTo(utf8JsonWriter);
        utf8JsonWriter.Flush();
        return JObject.Parse(System.Text.Encoding.UTF8.GetString(stream.ToArray()));
    }

    /// <summary>
    /// A null reference value serializes to JSON null, so the document's root is a Null element.
    /// </summary>
    public static JsonDocument JsonDocumentFromObject<TValue>(
        TValue value,
        JsonSerializerOptions? options = null
    )
    {
        return JsonDocumentFromObject(value, typeof(TValue), options);
    }

    public static JsonDocument JsonDocumentFromObject(
        object value,
        Type type,
        JsonSerializerOptions? options = null
    )
    {
        // The type argument is passed to the serializer, so the declared type decides the output.
        return JsonDocument.Parse(JsonSerializer.SerializeToUtf8Bytes(value, type, options));
    }

    public static JsonElement JsonElementFromObject<TValue>(
        TValue value,
        JsonSerializerOptions? options = null
    )
    {
        return JsonElementFromObject(value, typeof(TValue), options);
    }

    public static JsonElement JsonElementFromObject(
        object value,
        Type type,
        JsonSerializerOptions? options = null
    )
    {
        using var document = JsonDocumentFromObject(value, type, options);
        // Clone copies the element out of the document, which the using declaration disposes on
        // return; the uncloned root would point at released memory.
        return document.RootElement.Clone();
    }
}
