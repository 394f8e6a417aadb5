using System.Text.Json;
using System.Text.Json.Serialization;
using Quanotra.Net.Json;

namespace Quanotra.Bacchus
{
	/// <summary>
	/// Reads and writes the .crb, .crbinfo and .crbdata JSON files; property names are kept as
	/// they are (the synchro client reads "DocumentId"), and immutable classes are read back
	/// through their constructors.
	/// </summary>
	public static class BacchusSerializer
	{
		public static byte[] SerializeToUtf8Bytes(object obj, bool indented)
		{
			return JsonSerializer.SerializeToUtf8Bytes(obj, obj.GetType(), indented ? IndentedOptions : CompactOptions);
		}

		public static T DeserializeFromUtf8<T>(byte[] utf8)
		{
			return JsonSerializer.Deserialize<T>(utf8, ReadOptions);
		}

		private static JsonSerializerOptions CreateOptions(bool indented, bool read)
		{
			var options = new JsonSerializerOptions
			{
				PropertyNameCaseInsensitive = true,
				DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
				WriteIndented = indented,
			};

			options.Converters.Add(new JsonStringEnumConverter());

			if (read)
			{
				options.Converters.Add(new JsonGenericConverter(JsonGenericConverterNullability.NoNullableAnnotation));
			}

			return options;
		}

		private static readonly JsonSerializerOptions IndentedOptions = CreateOptions(true, false);
		private static readonly JsonSerializerOptions CompactOptions = CreateOptions(false, false);
		private static readonly JsonSerializerOptions ReadOptions = CreateOptions(false, true);
	}
}
