/*
 * Keeps items keyed by their Id in an immutable dictionary that is replaced atomically on each
 * write. Readers therefore always see a complete snapshot, while writers retry compare-and-swap
 * steps instead of locking. Every successful change raises ItemChanged synchronously on the
 * writing thread after the swap, carrying the operation and the old and new items. The dictionary
 * itself is handed out as the persisted state, and TSelf lets the JSON persistence base work with
 * the concrete repository type.
 */
using Quanotra.Net.Json;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;

namespace Quanotra.Net.Utilities
{
    public abstract class DictionaryRepository<TKey, TValue, TSelf> : JsonFilePersistable<TSelf>, IRepositoryChangeSource<TKey, TValue>
        where TKey : IEquatable<TKey>
        where TValue : IValueId<TKey>
        where TSelf : DictionaryRepository<TKey, TValue, TSelf>, new()
    {
        protected DictionaryRepository(IEnumerable<TValue>? items = null)
        {
            // Duplicate Ids in the initial items make ToImmutableDictionary throw
            // ArgumentException.
            this.items = items == null
                ? ImmutableDictionary<TKey, TValue>.Empty
                : ImmutableDictionary.ToImmutableDictionary(items, x => x.Id, x => x);
        }

        /// <summary>
        /// Values come from whichever snapshot is current at the call, so later writes do not
        /// affect an enumeration already under way.
        /// </summary>
        public IEnumerable<TValue> Items => items.Values;

        public event EventHandler<RepositoryUpdateEventArgs<TKey, TValue>>? ItemChanged
        {
            add
            {
                // Only subscription changes take the lock; raising the event reads the delegate
                // field without it.
                lock (exclusion)
                {
                    itemChanged += value;
                }
            }

            remove
            {
                lock (exclusion)
                {
                    itemChanged -= value;
                }
            }
        }

        /// <summary>
        /// Returning the immutable dictionary gives the persistence layer a snapshot that cannot
        /// change while it is being written out.
        /// </summary>
        public override object GetState()
        {
            return items;
        }

        public bool Contains(TKey id)
        {
            return items.ContainsKey(id);
        }

        public bool TryAdd(TValue item)
        {
            var key = item.Id;

            // Succeeds only when the key is absent; an existing item with the same Id is left
            // untouched and no event fires.
            if (ImmutableInterlocked.TryAdd(ref items, key, item))
            {
                NotifyItemChanged(RepositoryUpdateOp.Added, default, item);
                return true;
            }

            return false;
        }

        public void Add(TValue item)
        {
            var key = item.Id;

            if (!ImmutableInterlocked.TryAdd(ref items, key, item))
            {
                throw new ArgumentException($"Item {key} cannot be added");
            }

            NotifyItemChanged(RepositoryUpdateOp.Added, default, item);
        }

        public void AddOrReplace(TValue item)
        {
            var key = item.Id;
            var op = RepositoryUpdateOp.None;

            var newItem = item;
            var oldItem = default(TValue);

            // Under contention AddOrUpdate can call either local function more than once. The
            // captured op and oldItem therefore reflect whichever call produced the value finally
            // stored.
            ImmutableInterlocked.AddOrUpdate(ref items, key, addValueFunction, updateValueFunction);

            // op is Added or Replaced by this point, because AddOrUpdate runs one of the two
            // functions before returning.
            NotifyItemChanged(op, oldItem, newItem);

            TValue addValueFunction(TKey key)
            {
                op = RepositoryUpdateOp.Added;
                oldItem = default;
                return newItem;
            }

            TValue updateValueFunction(TKey key, TValue value)
            {
                op = RepositoryUpdateOp.Replaced;
                oldItem = value;
                return newItem;
            }
        }

        public TValue Remove(TKey id)
        {
            if (ImmutableInterlocked.TryRemove(ref items, id, out var item))
            {
                NotifyItemChanged(RepositoryUpdateOp.Removed, item, default);
                return item;
            }

            throw new ArgumentException($"Item {id} does not exist");
        }

        public bool TryRemove(TKey id, [NotNullWhen(true)] out TValue? item)
        {
            if (ImmutableInterlocked.TryRemove(ref items, id, out item))
            {
                NotifyItemChanged(RepositoryUpdateOp.Removed, item, default);
                return true;
            }

            return false;
        }

        public TValue Update(TKey id, Func<TValue, TValue> update)
        {
            if (update == null)
            {
                throw new ArgumentNullException(nameof(update));
            }

            // The update delegate may run several times when other writers change the same item in
            // the meantime, so it should compute the new value from its argument without side
            // effects.
            while (true)
            {
                if (!items.TryGetValue(id, out var oldItem))
                {
                    // A missing id raises ArgumentException here, unlike Get, which raises
                    // KeyNotFoundException.
                    throw new ArgumentException($"Item {id} does not exist and cannot be updated");
                }

                // Example: if another thread replaces the item between this read and the swap,
                // TryUpdate below fails, and the loop re-reads the item and calls update again
                // with the newer value.
                var newItem = update(oldItem);

                // Shortcut if item did not change

                if (ReferenceEquals(newItem, oldItem))
                {
                    return newItem;
                }

                // Try to replace the existing item with a new value using Compare-Exchange

                if (ImmutableInterlocked.TryUpdate(ref items, id, newItem, oldItem))
                {
                    // Exchange was successful -> return the new value and a notification of changes

                    NotifyItemChanged(RepositoryUpdateOp.Updated, oldItem, newItem);

                    return newItem;
                }

                // Exchange failed because the old value changed concurrently
            }
        }

        public TValue AddOrUpdate(TKey id, Func<TValue> add, Func<TValue, TValue> update)
        {
            if (add == null)
            {
                throw new ArgumentNullException(nameof(add));
            }

            if (update == null)
            {
                throw new ArgumentNullException(nameof(update));
            }

            // Example: if the key is absent, add() supplies the value and the event reports Added.
            // If update returns the very same instance, op ends as None and no event fires, but
            // that value is still returned.
            var op = RepositoryUpdateOp.None;
            var oldItem = default(TValue);
            var newItem = ImmutableInterlocked.AddOrUpdate(ref items, id, addValueFunction, updateValueFunction);

            if (op != RepositoryUpdateOp.None)
            {
                NotifyItemChanged(op, oldItem, newItem);
            }

            return newItem;

            TValue addValueFunction(TKey key)
            {
                op = RepositoryUpdateOp.Added;
                oldItem = default;
                return add();
            }

            TValue updateValueFunction(TKey key, TValue value)
            {
                var newItem = update(value);

                // The test is reference identity, not equality, so an equal but new instance still
                // counts as Replaced.
                if (ReferenceEquals(newItem, value))
                {
                    op = RepositoryUpdateOp.None;
                }
                else
                {
                    op = RepositoryUpdateOp.Replaced;
                }

                oldItem = value;

                return newItem;
            }
        }

        public TValue Get(TKey id)
        {
            if (items.TryGetValue(id, out var item))
            {
                return item;
            }

            throw new KeyNotFoundException($"Item {id} does not exist");
        }

        public bool TryGet(TKey id, [NotNullWhen(true)] out TValue? item)
        {
            if (items.TryGetValue(id, out item))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Notifications pass default for the side that does not exist: oldItem for Added, and
        /// newItem for Removed.
        /// </summary>
        private void NotifyItemChanged(RepositoryUpdateOp op, TValue? oldItem, TValue newItem)
            => OnItemChanged(new RepositoryUpdateEventArgs<TKey, TValue>(op, oldItem, newItem));

        /// <summary>
        /// Derived classes can override this to act on each change. The base reads itemChanged once
        /// through ?., so a handler removed at the same moment cannot cause a call on null.
        /// </summary>
        protected virtual void OnItemChanged(RepositoryUpdateEventArgs<TKey, TValue> e)
            => itemChanged?.Invoke(this, e);

        private readonly object exclusion = new object();

        /// <summary>
        /// This field is not readonly because ImmutableInterlocked swaps the reference in place
        /// through ref.
        /// </summary>
        private ImmutableDictionary<TKey, TValue> items;

        private EventHandler<RepositoryUpdateEventArgs<TKey, TValue>>? itemChanged;
    }
}
