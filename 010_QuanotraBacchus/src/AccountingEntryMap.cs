/*
 * Maps each entry id to the numeric indexes handed out for it by the exchange info. The table is
 * an immutable dictionary that writers replace by compare-and-swap, so a reader sees one whole
 * version. Resolve allocates numbers on first use, ForgetAbout and Replace drop or rekey them, and
 * Entries returns a sorted copy.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
using System.Threading;

namespace Quanotra.Bacchus
{
	public sealed class AccountingEntryMap
	{
		public AccountingEntryMap(AccountingExchangeInfo info)
			: this(info, ImmutableDictionary<EntryId, EntryIdIndexes>.Empty)
		{
		}

		public AccountingEntryMap(AccountingExchangeInfo info, IDictionary<EntryId, EntryIdIndexes> entries)
		{
			this.info = info;
			this.dict = entries.ToImmutableDictionary();
		}

		public AccountingExchangeInfo Info => this.info;

		public IDictionary<EntryId, EntryIdIndexes> Entries
		{
			get
			{
				return new SortedDictionary<EntryId, EntryIdIndexes>(this.dict);
			}
		}

		public bool Contains(EntryId entryId)
		{
			return this.dict.ContainsKey(entryId);
		}

		public uint Resolve(EntryId entryId)
		{
			return this.Resolve(entryId, 0);
		}

		/// <summary>
		/// Allocates a fresh number from the exchange info when the id is unknown or has no value
		/// at multipleIndex, and returns the existing number otherwise. Under contention the update
		/// can run again, so value reflects the last attempt.
		/// </summary>
		public uint Resolve(EntryId entryId, int multipleIndex)
		{
			EntryIdIndexes? value = null;

			this.UpdateDict(dict =>
			{
				if (this.dict.TryGetValue(entryId, out value) == true)
				{
					if (value.CanResolve(multipleIndex) == false)
					{
						value = value.Set(multipleIndex, this.info.GetNewEntryId());
					}
					else
					{
						return dict;
					}
				}
				else
				{
					value = new EntryIdIndexes(this.info.GetNewEntryId());
				}

				return dict.SetItem(entryId, value);
			});

			return value!.Resolve(multipleIndex);
		}

		public void ForgetAbout(EntryId entryId)
		{
			this.UpdateDict(dict => dict.Remove(entryId));
		}

		public void Clear()
		{
			this.dict = ImmutableDictionary<EntryId, EntryIdIndexes>.Empty;
		}

		public void Replace(EntryId oldEntryId, EntryId newEntryId)
		{
			this.UpdateDict(dict =>
			{
				if (dict.TryGetValue(oldEntryId, out var value) == true)
				{
					return dict.Remove(oldEntryId).SetItem(newEntryId, value);
				}
				else
				{
					return dict;
				}
			});
		}

		/// <summary>
		/// Retries until the update returns the same dictionary, meaning nothing changed, or the
		/// compare-exchange installs its result over an unchanged current one.
		/// </summary>
		private void UpdateDict(Func<ImmutableDictionary<EntryId, EntryIdIndexes>, ImmutableDictionary<EntryId, EntryIdIndexes>> update)
		{
			var curr = ImmutableDictionary<EntryId, EntryIdIndexes>.Empty;
			var next = ImmutableDictionary<EntryId, EntryIdIndexes>.Empty;

			//	https://stackoverflow.com/a/3769262
			do
			{
				curr = this.dict;
				next = update(curr);
			}
			while (object.ReferenceEquals(curr, next) == false && object.ReferenceEquals(Interlocked.CompareExchange(ref this.dict, next, curr), curr) == false);
		}

		private readonly AccountingExchangeInfo info;
		private ImmutableDictionary<EntryId, EntryIdIndexes> dict;
	}
}
