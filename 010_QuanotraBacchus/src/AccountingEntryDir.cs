/*
 * Holds the per-year accounting entry files that belong to one master file, either loaded or only
 * described by AccountingEntryFileInfo records. An instance built from infos is unloaded, and
 * LoadAsync reads each described data file from disk into a new, loaded instance. Only a loaded
 * instance can serve GetFiles, FindFile, EnsureRange or exchange-file export. Instances are
 * immutable: EnsureRange returns a new directory with the extra file, and every construction
 * re-checks that exchange ids, unique file ids and start years are distinct.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Quanotra.Net.Json;

namespace Quanotra.Bacchus
{
	/// <summary>
	/// Manages a directory with entry files.
	/// </summary>
	public sealed class AccountingEntryDir
	{
		/// <summary>
		/// Rejects any file list in which two files share an exchange id, a unique file id or the
		/// year their range starts in; a null list yields an empty, loaded directory.
		/// </summary>
		public AccountingEntryDir(string path, string relativeDataPath, Guid? documentId = null, IEnumerable<AccountingEntryFile>? files = null, string? version = null)
		{
			this.Version = version ?? "1.1";
			this.DocumentId = documentId ?? Guid.NewGuid();
			this.Path = path;
			this.RelativeDataPath = relativeDataPath;
			this.files = files?.ToImmutableList() ?? ImmutableList<AccountingEntryFile>.Empty;
			this.infos = null;

			// Comparing distinct counts with the list size finds duplicates: exchange ids 1, 2, 2
			// give 2 distinct values for 3 files, so the constructor throws.
			var distinctExchange = this.files.Select(x => x.ExchangeId).Distinct().Count();
			var distinctFileId = this.files.Select(x => x.UniqueFileId).Distinct().Count();

			if (distinctExchange != this.files.Count)
			{
				throw new ArgumentException("Some files share the same exchange id.", nameof(files));
			}
			else if (distinctFileId != this.files.Count)
			{
				throw new ArgumentException("Some files share the same unique file id.", nameof(files));
			}

			this.CheckUniqueYears(this.files);
		}

		/// <summary>
		/// Chains with an empty file list, so validation passes trivially; assigning infos
		/// afterwards is what marks the instance as not loaded.
		/// </summary>
		public AccountingEntryDir(string path, string relativeDataPath, Guid documentId, IEnumerable<AccountingEntryFileInfo> fileInfos, string version)
			: this(path, relativeDataPath, documentId: documentId, files: Array.Empty<AccountingEntryFile>(), version: version)
		{
			this.infos = fileInfos.ToImmutableList();
			//	The entry files are described but not loaded yet.
		}

		public string Version { get; }

		public string Path { get; }

		public string RelativeDataPath { get; }

		public Guid DocumentId { get; }

		public bool IsLoaded()
		{
			return this.infos is null;
		}

		public IReadOnlyList<AccountingEntryFile> GetFiles()
		{
			if (this.IsLoaded())
			{
				return this.files;
			}
			else
			{
				throw new InvalidOperationException("Files are not available; load them first.");
			}
		}

		/// <summary>
		/// For a loaded directory the infos are derived from the loaded files, so both states
		/// report names, ranges and ids.
		/// </summary>
		public IEnumerable<AccountingEntryFileInfo> FileInfos
		{
			get
			{
				if (this.IsLoaded())
				{
					return this.files.Select(x => x.AsInfo());
				}
				else
				{
					var infos = this.infos;
					return infos!;
				}
			}
		}

		public AccountingExchangeFile GetAccountingExchangeFile(AccountingDateRange range, AccountingExchangeSettings exchangeSettings)
		{
			var found = this.FindFile(range) ?? throw new ArgumentException("There is no file for the given date range.", nameof(range));
			return found.GetAccountingExchangeFile(this.Path, exchangeSettings);
		}

		/// <summary>
		/// One more than the highest exchange id in use, or 1 when there is none; ids 1 and 4 give
		/// 5. Works in either loaded state.
		/// </summary>
		public int GetNextExchangeId()
		{
			var took = this.FileInfos.Select(x => x.ExchangeId).ToList();

			if (took.Count == 0)
			{
				return 1;
			}
			else
			{
				return took.Max() + 1;
			}
		}

		/// <summary>
		/// Reads each described file, in order, from the path GetDataFilePath derives from its
		/// range, and wraps them in a new directory with the same path and document id.
		/// </summary>
		public async Task<AccountingEntryDir> LoadAsync()
		{
			var files = new List<AccountingEntryFile>();

			if (this.infos is not null)
			{
				foreach (var info in this.infos)
				{
					files.Add(await LoadFileAsync(GetDataFilePath(info.Range)).ConfigureAwait(false));
				}
			}

			return new AccountingEntryDir(this.Path, this.RelativeDataPath, documentId: this.DocumentId, files: files);
		}

		public static Task<AccountingEntryFile> LoadFileAsync(string path)
		{
			var text = File.ReadAllText(path, Encoding.UTF8);
			var file = JsonSerializer.Deserialize<AccountingEntryFile>(text, JsonSupport.Instance.DeserializerOptions)
				?? throw new InvalidOperationException("Cannot deserialize JSON");
			return Task.FromResult(file);
		}

		public AccountingEntryFile? FindFile(AccountingDateRange range)
		{
			return this.GetFiles().FirstOrDefault(x => x.Range == range);
		}

		public AccountingEntryFile GetFile(AccountingDateRange range)
		{
			return this.FindFile(range) ?? throw new InvalidOperationException();
		}

		public AccountingEntryDir EnsureRange(AccountingDateRange range)
		{
			return this.EnsureRange(range, AccountingExchangeFileType.Banking);
		}

		/// <summary>
		/// Returns this same instance when a file with exactly this range exists. Otherwise it adds
		/// an empty store file named after the start year, with the next exchange id; the new
		/// directory's constructor throws if another range already starts in that year.
		/// </summary>
		public AccountingEntryDir EnsureRange(AccountingDateRange range, AccountingExchangeFileType fileType)
		{
			if (this.GetFiles().Any(x => x.Range == range))
			{
				//	Already exists.
				return this;
			}
			else
			{
				var name = this.GetDataFileName(range);
				var store = new AccountingEntryStore(new AccountingEntryMap(new AccountingExchangeInfo(1)));

				var add = new AccountingEntryFile(name, store, range: range, exchangeId: this.GetNextExchangeId(), fileType: fileType);
				var list = this.files.Add(add);

				return new AccountingEntryDir(this.Path, this.RelativeDataPath, documentId: this.DocumentId, files: list, version: this.Version);
			}
		}

		/// <summary>
		/// The data file lives in RelativeDataPath under the folder that contains the master file
		/// Path.
		/// </summary>
		public string GetDataFilePath(AccountingDateRange range)
		{
			var folder = System.IO.Path.GetDirectoryName(this.Path)!;
			var file = this.GetDataFileName(range);
			return System.IO.Path.Combine(folder, this.RelativeDataPath, file);
		}

		public void CheckUniqueYears(IEnumerable<AccountingEntryFile> files)
		{
			var seen = new HashSet<int>();

			foreach (var info in files)
			{
				var year = info.Range.FirstDate.Year;

				if (seen.Add(year) == false)
				{
					throw new InvalidOperationException($"Year {year} appears multiple times.");
				}
			}
		}

		/// <summary>
		/// Master base name, a space, the start year in invariant digits, then .crbdata; master
		/// Books.crb and a range starting in year Y give Books Y.crbdata.
		/// </summary>
		private string GetDataFileName(AccountingDateRange range)
		{
			var year = range.FirstDate.Year;
			return System.IO.Path.GetFileNameWithoutExtension(this.Path) + " " + year.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".crbdata";
		}

		private readonly ImmutableList<AccountingEntryFile> files;
		/// <summary>
		/// Non-null only for an unloaded directory; its presence is the loaded flag.
		/// </summary>
		private readonly ImmutableList<AccountingEntryFileInfo>? infos;
	}
}
