/*
 * Represents one accounting entry file: a named store of entries for a date range, tagged with an
 * exchange id and a process-wide generated file id. GetAccountingExchangeFile first makes the
 * store's entry map give a numeric id to every entry, then keeps entries inside the range and
 * strictly before the settings' cut-off date, and packs them with the map info into an exchange
 * file whose path comes from the master file and the range.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Quanotra.Net.Json;

namespace Quanotra.Bacchus
{
	public sealed class AccountingEntryFile
	{
		/// <summary>
		/// When no unique file id is passed a new one is generated, so passing the existing id is
		/// how a file keeps its identity.
		/// </summary>
		public AccountingEntryFile(string name, AccountingEntryStore store, AccountingDateRange range, int exchangeId, long? uniqueFileId = null, string? version = null, AccountingExchangeFileType fileType = AccountingExchangeFileType.Banking)
		{
			this.Version = version ?? "1.1";
			this.FileType = fileType;

			this.Name = name;
			this.Store = store;
			this.Range = range;
			this.ExchangeId = exchangeId;
			this.UniqueFileId = uniqueFileId ?? NewUniqueFileId();
		}

		public string Version { get; }

		public AccountingExchangeFileType FileType { get; }

		public string Name { get; }

		public AccountingEntryStore Store { get; }

		public AccountingDateRange Range { get; }

		public long UniqueFileId { get; }

		public int ExchangeId { get; }

		/// <summary>
		/// Keeps the unique file id, exchange id, version and type, so only the name differs.
		/// </summary>
		public AccountingEntryFile WithNewName(string name)
		{
			return new AccountingEntryFile(name, this.Store, this.Range, this.ExchangeId, uniqueFileId: this.UniqueFileId, this.Version, fileType: this.FileType);
		}

		public AccountingExchangeFile GetAccountingExchangeFile(string masterFilePath, AccountingExchangeSettings exchangeSettings)
		{
			// Every entry needs a numeric id in the map before the entries are converted for
			// export.
			this.Store.FillMap();

			var exchangePath = this.GetExchangeFilePath(masterFilePath, this.Range);

			var map = this.Store.EntryMap;
			var before = exchangeSettings.IncludeBeforeDate;
			var entries = this.Store.Entries.Where(x => this.Range.Contains(x.Date)).Where(x => x.Date < before);

			return new AccountingExchangeFile(this.FileType, this.ExchangeId, (uint) this.UniqueFileId, masterFilePath, exchangePath, exchangeSettings.GenerationDate, AccountingExchange.ToExchangeEntries(entries, map), map.Info);
		}

		public AccountingEntryFileInfo AsInfo()
		{
			return new AccountingEntryFileInfo(this.Name, this.Range, this.ExchangeId, this.UniqueFileId);
		}

		/// <summary>
		/// Places the exchange file beside the master file, named as its base name plus the range
		/// written as (DD-MM-YYYY ~ DD-MM-YYYY) with zero-padded fields, ending in .ecb for banking
		/// or .ecx for external files; any other type throws.
		/// </summary>
		private string GetExchangeFilePath(string masterFilePath, AccountingDateRange range)
		{
			var full = Path.GetFullPath(masterFilePath);
			var folder = Path.GetDirectoryName(full)!;
			var root = Path.GetFileNameWithoutExtension(full);

			var date1 = range.FirstDate.Day.ToString("D2") + "-" + range.FirstDate.Month.ToString("D2") + "-" + range.FirstDate.Year.ToString("D4");
			var date2 = range.LastDate.Day.ToString("D2") + "-" + range.LastDate.Month.ToString("D2") + "-" + range.LastDate.Year.ToString("D4");
			var name = " (" + date1 + " ~ " + date2 + ")";

			string ext;
			switch (this.FileType)
			{
				case AccountingExchangeFileType.Banking: ext = ".ecb"; break;
				case AccountingExchangeFileType.External: ext = ".ecx"; break;
				default: throw new NotImplementedException();
			}

			return Path.Combine(folder, root + name + ext);
		}

		/// <summary>
		/// Last id handed out by NewUniqueFileId, shared by all instances.
		/// </summary>
		private static long lastUniqueId;

		/// <summary>
		/// Takes the current time in milliseconds, keeps its low 28 bits and adds 0x20000000,
		/// giving a value from 0x20000000 to 0x2FFFFFFF. If it equals the last id handed out, as
		/// with two calls in the same millisecond, it is raised by one and retried; the
		/// compare-exchange publishes it only if no other thread changed lastUniqueId meanwhile.
		/// </summary>
		private static long NewUniqueFileId()
		{
			var id = ((DateTime.Now.Ticks / 10000L) & 0xfffffff) + 0x20000000;

			while (true)
			{
				var last = lastUniqueId;

				if (last != id)
				{
					if (Interlocked.CompareExchange(ref lastUniqueId, id, last) == last)
					{
						return id;
					}
				}

				id += 1L;
			}
		}

		private static void CheckName(string path, AccountingDateRange range)
		{
			var folder = Path.GetDirectoryName(path)!;
			var ext = Path.GetExtension(path).ToLowerInvariant();

			var name = Path.GetFileNameWithoutExtension(path);
			var pos = name.LastIndexOf(' ');
			var y1 = range.FirstDate.Year;

			if (ext != ".crbdata")
			{
				throw new ArgumentException("Invalid file name; expected extension should be '.crbdata'.", nameof(path));
			}
			else if (folder.Length > 0)
			{
				throw new ArgumentException("Invalid file name; a directoy name was included.", nameof(path));
			}
			else if (pos < 0)
			{
				throw new ArgumentException("Invalid file name; expected base name with year.", nameof(path));
			}

			var y2 = name[(pos + 1)..];

			if (y2 != y1.ToString(CultureInfo.InvariantCulture))
			{
				throw new ArgumentException("Invalid file name; mismatch with specified year.", nameof(path));
			}
		}
	}
}
