/*
 * Keeps the ordered accounting entries of one file with lookups by entry id and by source
 * correlation id, and ties them to an entry map of numeric ids. AccountingEntries guards the list
 * and both dictionaries with one lock and caches a read-only copy that each change discards; its
 * WhileLocked methods expect the caller to hold that lock through Execute. AccountingEntryStore
 * validates entries before adding them, runs multi-step moves and replacements inside Execute so
 * index lookups and edits happen together, and keeps the entry map in step by forgetting or
 * rekeying ids.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.Json.Serialization;

namespace Quanotra.Bacchus
{
	/// <summary>
	/// List order is entry order; dict and corr index the same entries by entry id and by source
	/// correlation id and are changed together with the list.
	/// </summary>
	public sealed class AccountingEntries
	{
		public AccountingEntries()
		{
			this.list = [];
			this.dict = [];
			this.corr = [];
		}

		public AccountingEntry FromIndex(int index)
		{
			lock (this.exclusion)
			{
				var entry = this.list[index];
				return entry;
			}
		}

		/// <summary>
		/// Linear scan; returns -1 when no entry has the id.
		/// </summary>
		public int FindIndex(EntryId entryId)
		{
			lock (this.exclusion)
			{
				var index = this.list.FindIndex(x => x.EntryId == entryId);
				return index;
			}
		}

		public bool TryGetEntry(EntryId entryId, [NotNullWhen(true)] out AccountingEntry? entry)
		{
			lock (this.exclusion)
			{
				return this.dict.TryGetValue(entryId, out entry);
			}
		}

		public bool TryGetEntry(CorrelationId id, [NotNullWhen(true)] out AccountingEntry? entry)
		{
			lock (this.exclusion)
			{
				return this.corr.TryGetValue(id, out entry);
			}
		}

		public bool Contains(EntryId entryId)
		{
			return this.TryGetEntry(entryId, out var _);
		}

		public bool Contains(CorrelationId id)
		{
			return this.TryGetEntry(id, out var _);
		}

		/// <summary>
		/// Copies the list once and reuses that copy until the next change, so callers hold a
		/// snapshot that later edits leave untouched.
		/// </summary>
		public IReadOnlyList<AccountingEntry> ToReadOnlyList()
		{
			lock (this.exclusion)
			{
				if (this.readOnlyList is null)
				{
					this.readOnlyList = this.list.ToList();
				}

				return this.readOnlyList;
			}
		}

		/// <summary>
		/// Appends each entry and indexes it under both keys; the store checks for existing ids
		/// before calling this.
		/// </summary>
		public void AddRange(IEnumerable<AccountingEntry> entries)
		{
			ArgumentNullException.ThrowIfNull(entries);

			lock (this.exclusion)
			{
				foreach (var entry in entries)
				{
					this.list.Add(entry);

					this.dict[entry.EntryId] = entry;
					this.corr[entry.SourceCorrelationId] = entry;
				}

				this.OnChangeLocked();
			}
		}

		/// <summary>
		/// C# locks are reentrant, so the action may call the other locking methods as well as the
		/// WhileLocked ones.
		/// </summary>
		public void Execute(Action action)
		{
			ArgumentNullException.ThrowIfNull(action);

			lock (this.exclusion)
			{
				action();
			}
		}

		/// <summary>
		/// Caller must hold the lock through Execute. The dictionaries stay as they are because the
		/// moved entry keeps its keys.
		/// </summary>
		public void RemoveThenInsertWhileLocked(int removeAt, int insertAt)
		{
			var element = this.list[removeAt];

			if (element is null)
			{
				throw new InvalidOperationException($"Element at {removeAt} was null");
			}

			this.list.RemoveAt(removeAt);
			this.list.Insert(insertAt, element);

			this.OnChangeLocked();
		}

		/// <summary>
		/// Caller must hold the lock through Execute. Removing the old keys before adding the new
		/// ones keeps the new entry indexed when both carry the same ids.
		/// </summary>
		public void ReplaceWhileLocked(int index, AccountingEntry entry)
		{
			ArgumentNullException.ThrowIfNull(entry);

			var element = this.list[index];

			if (element is null)
			{
				throw new InvalidOperationException($"Element at {index} was null");
			}

			this.list[index] = entry;

			this.dict.Remove(element.EntryId);
			this.corr.Remove(element.SourceCorrelationId);

			this.dict[entry.EntryId] = entry;
			this.corr[entry.SourceCorrelationId] = entry;

			this.OnChangeLocked();
		}

		public void RemoveAt(int index)
		{
			lock (this.exclusion)
			{
				var current = this.list[index];

				this.list.RemoveAt(index);

				this.dict.Remove(current.EntryId);
				this.corr.Remove(current.SourceCorrelationId);

				this.OnChangeLocked();
			}
		}

		public void Clear()
		{
			lock (this.exclusion)
			{
				this.list.Clear();

				this.dict.Clear();
				this.corr.Clear();

				this.OnChangeLocked();
			}
		}


		/// <summary>
		/// Drops the cached snapshot so the next ToReadOnlyList copies the changed list.
		/// </summary>
		private void OnChangeLocked()
		{
			this.readOnlyList = null;
		}

		private readonly List<AccountingEntry> list;
		private readonly Dictionary<EntryId, AccountingEntry> dict;
		private readonly Dictionary<CorrelationId, AccountingEntry> corr;
		private readonly object exclusion = new();

		private List<AccountingEntry>? readOnlyList;
	}

	public sealed class AccountingEntryStore : IAccountingEntryStore
	{
		public AccountingEntryStore(AccountingEntryMap entryMap)
			: this(entryMap, Array.Empty<AccountingEntry>())
		{
		}

		/// <summary>
		/// Entries passed here are added without the checks Add and AddRange perform.
		/// </summary>
		public AccountingEntryStore(AccountingEntryMap entryMap, IEnumerable<AccountingEntry> entries)
		{
			this.entries = new AccountingEntries();
			this.entryMap = entryMap;

			this.entries.AddRange(entries);
		}

		public AccountingEntry this[int index] => this.entries.FromIndex(index);

		public IReadOnlyList<AccountingEntry> Entries => this.entries.ToReadOnlyList();

		public AccountingEntryMap EntryMap => this.entryMap;


		/// <summary>
		/// Rejects null, missing ids, and any entry id or correlation id already present.
		/// </summary>
		public void Add(AccountingEntry entry)
		{
			ArgumentNullException.ThrowIfNull(entry);
			this.ValidateEntry(entry);
			this.ValidateCorrelationId(entry);
			this.ValidateEntryId(entry);

			this.entries.AddRange([entry]);

			this.OnEntriesChanged();
		}

		public void AddRange(IEnumerable<AccountingEntry> entries)
		{
			ArgumentNullException.ThrowIfNull(entries);

			foreach (var entry in entries)
			{
				this.ValidateEntry(entry);
				this.ValidateCorrelationId(entry);
				this.ValidateEntryId(entry);
			}

			this.entries.AddRange(entries);

			this.OnEntriesChanged();
		}

		/// <summary>
		/// Places entryId right after afterEntryId. Removal shifts later items down, so moving
		/// forward inserts at afterIndex itself: in A,B,C,D moving A after C removes A (B,C,D) and
		/// inserts at 2, giving B,C,A,D; moving D after A inserts at 1, giving A,D,B,C.
		/// </summary>
		public void MoveAfter(EntryId entryId, EntryId afterEntryId)
		{
			if (entryId == afterEntryId)
			{
				return;
			}

			this.entries.Execute(() =>
			{
				var currentIndex = this.entries.FindIndex(entryId);
				var afterIndex = this.entries.FindIndex(afterEntryId);

				if (currentIndex < 0 || afterIndex < 0)
				{
					throw new InvalidOperationException("One ore more entries could not be found");
				}

				if (currentIndex < afterIndex)
				{
					this.entries.RemoveThenInsertWhileLocked(currentIndex, afterIndex);
				}
				else
				{
					this.entries.RemoveThenInsertWhileLocked(currentIndex, afterIndex + 1);
				}
			});

			this.OnEntriesChanged();
		}

		/// <summary>
		/// Mirrors MoveAfter: moving A before C in A,B,C,D removes A and inserts at 1, giving
		/// B,A,C,D; an entry coming from behind is inserted at beforeIndex directly.
		/// </summary>
		public void MoveBefore(EntryId entryId, EntryId beforeEntryId)
		{
			if (entryId == beforeEntryId)
			{
				return;
			}

			this.entries.Execute(() =>
			{
				var currentIndex = this.entries.FindIndex(entryId);
				var beforeIndex = this.entries.FindIndex(beforeEntryId);

				if (currentIndex < 0 || beforeIndex < 0)
				{
					throw new InvalidOperationException("One ore more entries could not be found");
				}

				if (currentIndex < beforeIndex)
				{
					this.entries.RemoveThenInsertWhileLocked(currentIndex, beforeIndex - 1);
				}
				else
				{
					this.entries.RemoveThenInsertWhileLocked(currentIndex, beforeIndex);
				}
			});

			this.OnEntriesChanged();
		}

		/// <summary>
		/// Throws when the id is absent; the map's numeric id for the entry is dropped once the
		/// entry is gone.
		/// </summary>
		public void Remove(EntryId entryId)
		{
			this.entries.Execute(() =>
			{
				var index = this.entries.FindIndex(entryId);

				if (index < 0)
				{
					throw new InvalidOperationException($"Entry {entryId} cannot be found");
				}

				this.entries.RemoveAt(index);
			});

			this.entryMap.ForgetAbout(entryId);

			this.OnEntriesChanged();
		}

		public void Clear()
		{
			this.entryMap.Clear();
			this.entries.Clear();

			this.OnEntriesChanged();
		}

		/// <summary>
		/// The new entry may carry another entry id. Its correlation id is checked only when it
		/// differs from the old entry's, so keeping the same correlation id does not clash with the
		/// entry being replaced.
		/// </summary>
		public void Replace(EntryId oldEntryId, AccountingEntry newEntry)
		{
			// Verify that it's a valid entry

			this.ValidateEntry(newEntry);

			// The id of the new entry can be different from the old entry id given in arguments.
			var newEntryId = newEntry.EntryId;

			this.entries.Execute(() =>
			{
				var index = this.entries.FindIndex(oldEntryId);

				if (index < 0)
				{
					throw new InvalidOperationException($"Entry {oldEntryId} cannot be found");
				}

				var oldEntry = this.entries.FromIndex(index);

				if (oldEntry.SourceCorrelationId != newEntry.SourceCorrelationId)
				{
					this.ValidateCorrelationId(newEntry);
				}

				if (newEntryId == oldEntryId)
				{
					// No need to change the key...

					this.entries.ReplaceWhileLocked(index, newEntry);
					return;
				}
				else if (this.entries.Contains(newEntryId) == true)
				{
					// There's one entry with the correct new key, but not at the requested position

					throw new InvalidOperationException($"Entry {newEntryId} already exists");
				}

				if (AccountingEntry.ContentEqual(oldEntry, newEntry))
				{
					// The content is identical and the keys differ (that was tested before); in such a
					// case, we replace the keys; it's an optimization

					this.entryMap.Replace(oldEntryId, newEntryId);
					this.entries.ReplaceWhileLocked(index, newEntry);
				}
				else
				{
					// The key changes, the content can change as well; in such a case, we lose all info

					this.entryMap.ForgetAbout(oldEntryId);
					this.entries.ReplaceWhileLocked(index, newEntry);
				}
			});

			this.OnEntriesChanged();
		}

		/// <summary>
		/// Returns null when no entry has the id.
		/// </summary>
		public AccountingEntry? Find(EntryId entryId)
		{
			this.entries.TryGetEntry(entryId, out var entry);
			return entry;
		}

		public AccountingEntry? Find(CorrelationId sourceCorrelationId)
		{
			this.entries.TryGetEntry(sourceCorrelationId, out var entry);
			return entry;
		}

		/// <summary>
		/// Resolves index 0 of every entry id, so each entry present has a numeric id before
		/// export.
		/// </summary>
		public void FillMap()
		{
			foreach (var entry in this.entries.ToReadOnlyList())
			{
				this.entryMap.Resolve(entry.EntryId);
			}
		}

		private void ValidateEntry(AccountingEntry entry)
		{
			if (entry is null)
			{
				throw new ArgumentNullException(nameof(entry));
			}

			if (entry.EntryId.IsEmpty())
			{
				throw new ArgumentException("Entry is invalid: missing entry id");
			}

			if (entry.SourceCorrelationId.IsEmpty())
			{
				throw new ArgumentException("Entry is invalid: missing correlation id");
			}
		}

		private void ValidateCorrelationId(AccountingEntry entry)
		{
			if (this.entries.Contains(entry.SourceCorrelationId))
			{
				throw new InvalidOperationException("Multiple accounting entries share the same correlation id");
			}
		}

		private void ValidateEntryId(AccountingEntry entry)
		{
			if (this.entries.Contains(entry.EntryId))
			{
				throw new InvalidOperationException($"Entry {entry.EntryId} already exists");
			}
		}

		private void OnEntriesChanged()
		{
		}

		private readonly AccountingEntries entries;
		private readonly AccountingEntryMap entryMap;
	}
}
