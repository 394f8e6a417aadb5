using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace Quanotra.Bacchus
{
	public enum AccountingExchangeFileType
	{
		Banking,
		External,
	}

	/// <summary>
	/// Only entries dated before IncludeBeforeDate are exported.
	/// </summary>
	public sealed class AccountingExchangeSettings
	{
		public AccountingExchangeSettings(EntryDate includeBeforeDate, DateTime? generationDate = null)
		{
			this.IncludeBeforeDate = includeBeforeDate;
			this.GenerationDate = generationDate ?? DateTime.Now;
		}

		public EntryDate IncludeBeforeDate { get; }

		public DateTime GenerationDate { get; }
	}

	/// <summary>
	/// One line of an exchange file: an entry line with its exchange number.
	/// </summary>
	public sealed record AccountingExchangeEntry(uint Number, EntryDate Date, string PieceNumber, AccountingEntryLine Line);

	public sealed class AccountingExchangeFile
	{
		public AccountingExchangeFile(AccountingExchangeFileType fileType, int exchangeId, uint uniqueFileId, string masterFilePath, string exchangeFilePath, DateTime generationDate, IEnumerable<AccountingExchangeEntry> entries, AccountingExchangeInfo info)
		{
			this.FileType = fileType;
			this.ExchangeId = exchangeId;
			this.UniqueFileId = uniqueFileId;
			this.MasterFilePath = masterFilePath;
			this.ExchangeFilePath = exchangeFilePath;
			this.GenerationDate = generationDate;
			this.Entries = entries.ToImmutableList();
			this.Info = info;
		}

		public AccountingExchangeFileType FileType { get; }

		public int ExchangeId { get; }

		public uint UniqueFileId { get; }

		public string MasterFilePath { get; }

		public string ExchangeFilePath { get; }

		public DateTime GenerationDate { get; }

		public IReadOnlyList<AccountingExchangeEntry> Entries { get; }

		public AccountingExchangeInfo Info { get; }
	}

	public static class AccountingExchange
	{
		/// <summary>
		/// Each line of an entry gets its own exchange number from the map, the first line the
		/// entry's number, so a number stays with its line from one export to the next.
		/// </summary>
		public static IEnumerable<AccountingExchangeEntry> ToExchangeEntries(IEnumerable<AccountingEntry> entries, AccountingEntryMap map)
		{
			foreach (var entry in entries)
			{
				for (var i = 0; i < entry.Lines.Count; i++)
				{
					yield return new AccountingExchangeEntry(map.Resolve(entry.EntryId, i), entry.Date, entry.PieceNumber, entry.Lines[i]);
				}
			}
		}
	}
}
