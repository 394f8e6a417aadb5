/*
 * Represents a range of EntryDate values with both ends included. Contains compares with
 * EntryDate's ordering. The range is written and read as two dates joined by '~'.
 */
using System.Text.Json.Serialization;
using Quanotra.Bacchus.Serialization;

namespace Quanotra.Bacchus
{
	/// <summary>
	/// Both dates are included; written "dd.MM.yyyy~dd.MM.yyyy".
	/// </summary>
	[JsonConverter(typeof(AccountingDateRangeTextConverter))]
	public readonly record struct AccountingDateRange(EntryDate FirstDate, EntryDate LastDate)
	{
		public bool Contains(EntryDate date)
		{
			return this.FirstDate <= date && date <= this.LastDate;
		}

		public override string ToString()
		{
			return this.FirstDate + "~" + this.LastDate;
		}

		public static AccountingDateRange Parse(string text)
		{
			// Spaces around each part are trimmed. Text without '~' has only one part, so parts[1]
			// throws IndexOutOfRangeException.
			var parts = text.Split('~');
			return new AccountingDateRange(EntryDate.Parse(parts[0].Trim()), EntryDate.Parse(parts[1].Trim()));
		}
	}
}
