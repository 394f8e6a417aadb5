/*
 * Converts the value types to and from JSON strings: writing uses the value's ToString and reading
 * hands the string to the type's Parse or constructor, so each ToString must give text its reader
 * accepts. The same text serves when the value is a dictionary key. EntryIdIndexes is handled
 * apart, choosing between a bare number and an array by count.
 */
using System;
using System.Linq;
using System.Text.Json;

namespace Quanotra.Bacchus.Serialization
{
	/// <summary>
	/// System.Text.Json converters of the value types: each travels as its text form, also as a
	/// dictionary key.
	/// </summary>
	public abstract class TextConverter<T> : System.Text.Json.Serialization.JsonConverter<T>
	{
		protected abstract T Parse(string text);

		public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			// A token that is not a string makes GetString throw, so only the text form is read.
			return this.Parse(reader.GetString());
		}

		public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
		{
			// For EntryId this writes Value, which new EntryId(text) turns back into an equal id.
			writer.WriteStringValue(value.ToString());
		}

		public override T ReadAsPropertyName(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			return this.Parse(reader.GetString());
		}

		public override void WriteAsPropertyName(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
		{
			// Keys use the same text as values, so a dictionary keyed by these types becomes a
			// JSON object with string keys.
			writer.WritePropertyName(value.ToString());
		}
	}

	public sealed class EntryIdTextConverter : TextConverter<EntryId>
	{
		protected override EntryId Parse(string text) => new EntryId(text);
	}

	public sealed class CorrelationIdTextConverter : TextConverter<CorrelationId>
	{
		protected override CorrelationId Parse(string text) => new CorrelationId(text);
	}

	public sealed class AccountIdTextConverter : TextConverter<AccountId>
	{
		protected override AccountId Parse(string text) => new AccountId(text);
	}

	public sealed class EntryDateTextConverter : TextConverter<EntryDate>
	{
		protected override EntryDate Parse(string text) => EntryDate.Parse(text);
	}

	public sealed class AccountingDateRangeTextConverter : TextConverter<AccountingDateRange>
	{
		protected override AccountingDateRange Parse(string text) => AccountingDateRange.Parse(text);
	}

	public sealed class EntryAmountTextConverter : TextConverter<EntryAmount>
	{
		protected override EntryAmount Parse(string text) => EntryAmount.Parse(text);
	}

	/// <summary>
	/// A single index travels as a number, two or more as an array.
	/// </summary>
	public sealed class EntryIdIndexesTextConverter : System.Text.Json.Serialization.JsonConverter<EntryIdIndexes>
	{
		public override EntryIdIndexes Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			// Both written forms are accepted: an array token reads as several indexes, anything
			// else as a single number.
			if (reader.TokenType == JsonTokenType.StartArray)
			{
				return new EntryIdIndexes(JsonSerializer.Deserialize<uint[]>(ref reader, options));
			}

			// A negative, fractional or non-number token makes GetUInt32 throw.
			return new EntryIdIndexes(reader.GetUInt32());
		}

		public override void Write(Utf8JsonWriter writer, EntryIdIndexes value, JsonSerializerOptions options)
		{
			if (value.Count == 1)
			{
				writer.WriteNumberValue(value.GetSingleValue());
			}
			else
			{
				// Any count other than one, zero included, is written as an array; a count of zero
				// gives [].
				JsonSerializer.Serialize(writer, value.GetValues().ToArray(), options);
			}
		}
	}
}
