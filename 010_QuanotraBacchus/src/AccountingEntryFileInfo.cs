/*
 * Describes an entry file without its entries: name, date range, exchange id and unique file id,
 * enough to locate it and assign new ids before loading.
 */
using System;

namespace Quanotra.Bacchus
{
	/// <summary>
	/// Info about a file hosting accounting entries.
	/// </summary>
	public sealed class AccountingEntryFileInfo
	{
		public AccountingEntryFileInfo(string path, AccountingDateRange range, int exchangeId, long uniqueFileId)
		{
			this.Path = path;
			this.Range = range;
			this.ExchangeId = exchangeId;
			this.UniqueFileId = uniqueFileId;
		}

		public string Path { get; }

		public AccountingDateRange Range { get; }

		public int ExchangeId { get; }

		public long UniqueFileId { get; }
	}
}
