/*
 * Wraps an entry id string that travels in JSON as plain text; new ids are GUIDs in the
 * 32-hex-digit "N" form, ids order by ordinal comparison, and a null Value prints as an empty
 * string.
 */
using System;
using System.Text.Json.Serialization;
using Quanotra.Bacchus.Serialization;

namespace Quanotra.Bacchus
{
	/// <summary>
	/// Identifies an accounting entry; new entries draw a fresh id.
	/// </summary>
	[JsonConverter(typeof(EntryIdTextConverter))]
	public readonly record struct EntryId(string Value) : IComparable<EntryId>
	{
		public static EntryId NewId()
		{
			return new EntryId(Guid.NewGuid().ToString("N"));
		}

		public bool IsEmpty()
		{
			return string.IsNullOrEmpty(this.Value);
		}

		public int CompareTo(EntryId other)
		{
			return string.CompareOrdinal(this.Value, other.Value);
		}

		public override string ToString()
		{
			return this.Value ?? "";
		}
	}
}
