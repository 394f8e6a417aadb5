/*
 * Exposes a repository held in a JSON file under the root path through a store interface that
 * looks asynchronous. Each operation runs synchronously on the persistence wrapper's current
 * repository and returns an already completed ValueTask. When the wrapper adds or removes a
 * current repository, the store moves its ItemChanged subscription to match, so change
 * notifications keep flowing. The store re-raises each notification as both ItemChanged and
 * Changed.
 */
using Quanotra.Net.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;

namespace Quanotra.Net.Utilities
{
    public abstract class DictionaryStore<TKey, TValue, TRepo> : ISaveableStore, IRepositoryChange
        where TKey : IEquatable<TKey>
        where TValue : IValueId<TKey>
        where TRepo : DictionaryRepository<TKey, TValue, TRepo>, IJsonFilePersistable<TRepo, TRepo>, IRepositoryChangeSource<TKey, TValue>, new()
    {
        protected DictionaryStore(IRootPathProvider rootPathProvider, IJsonSupport jsonSupport)
        {
            if (rootPathProvider == null)
            {
                throw new ArgumentNullException(nameof(rootPathProvider));
            }

            if (jsonSupport == null)
            {
                throw new ArgumentNullException(nameof(jsonSupport));
            }

            // GetFileName is abstract and is called from this constructor before any derived
            // constructor body runs, so overrides must not depend on fields that the derived class
            // sets.
            var storageFileName = GetFileName();
            var storageFilePath = Path.Combine(rootPathProvider.RootPath, storageFileName);

            // The factory supplies a new, empty TRepo for the create case of LoadOrCreate.
            repository = JsonFilePersistence.LoadOrCreate(storageFilePath, jsonSupport, () => new TRepo());

            // These handlers keep the subscription in step with the wrapper: a repository being
            // added is hooked up, and a removed one is released.
            repository.CurrentAdding += (sender, e) => RegisterRepository(e.Repository);
            repository.CurrentRemoved += (sender, e) => UnregisterRepository(e.Repository);

            // The repository that is already current when the handlers are attached is subscribed
            // directly here.
            RegisterRepository(repository.Current);
        }

        public JsonFilePersistence<TRepo, TRepo> Repository => repository;

        public event EventHandler<EventArgs>? Changed
        {
            add
            {
                lock (exclusion)
                {
                    changed += value;
                }
            }

            remove
            {
                lock (exclusion)
                {
                    changed -= value;
                }
            }
        }

        public event EventHandler<RepositoryUpdateEventArgs<TKey, TValue>>? ItemChanged
        {
            add
            {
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

        public ValueTask<bool> TryAdd(TValue item)
        {
            return ValueTask.FromResult(repository.Current.TryAdd(item));
        }

        public ValueTask Add(TValue item)
        {
            repository.Current.Add(item);
            return default;
        }

        public ValueTask AddOrReplace(TValue item)
        {
            repository.Current.AddOrReplace(item);
            return default;
        }

        public ValueTask<bool> Contains(TKey id)
            => new ValueTask<bool>(repository.Current.Contains(id));

        public ValueTask<TValue> Remove(TKey id)
            => new ValueTask<TValue>(repository.Current.Remove(id));

        /// <summary>
        /// An absent id yields a completed task holding default instead of an exception, unlike
        /// Remove.
        /// </summary>
        public ValueTask<TValue?> TryRemove(TKey id)
        {
            repository.Current.TryRemove(id, out var item);
            return new ValueTask<TValue?>(item);
        }

        public ValueTask<TValue> Update(TKey id, Func<TValue, TValue> update)
            => new ValueTask<TValue>(repository.Current.Update(id, update));

        public ValueTask<TValue> AddOrUpdate(TKey id, Func<TValue> add, Func<TValue, TValue> update)
            => new ValueTask<TValue>(repository.Current.AddOrUpdate(id, add, update));

        public TValue Get(TKey id)
            => repository.Current.Get(id);

        /// <summary>
        /// Find returns default for an absent id, so for reference types a null result means not
        /// found.
        /// </summary>
        public TValue? Find(TKey id)
            => TryGet(id, out var item) ? item : default;

        public bool TryGet(TKey id, [NotNullWhen(true)] out TValue? item)
            => repository.Current.TryGet(id, out item);

        /// <summary>
        /// Saving runs synchronously through the persistence wrapper, so the returned task is
        /// already complete.
        /// </summary>
        public ValueTask Save()
        {
            repository.Save();
            return default;
        }

        protected abstract string GetFileName();

        /// <summary>
        /// Subscribers see the store, not the repository, as the sender, and the same arguments go
        /// first to ItemChanged and then to Changed.
        /// </summary>
        protected virtual void OnRepositoryChanging(RepositoryUpdateEventArgs<TKey, TValue> e)
        {
            itemChanged?.Invoke(this, e);
            changed?.Invoke(this, e);
        }

        private void RegisterRepository(TRepo current)
        {
            // HandleRepositoryChanging is a method group, so the matching -= in
            // UnregisterRepository removes exactly this subscription.
            current.ItemChanged += HandleRepositoryChanging;
        }

        private void UnregisterRepository(TRepo current)
        {
            current.ItemChanged -= HandleRepositoryChanging;
        }

        private void HandleRepositoryChanging(object? sender, RepositoryUpdateEventArgs<TKey, TValue> e)
        {
            OnRepositoryChanging(e);
        }

        private readonly JsonFilePersistence<TRepo, TRepo> repository;
        private readonly object exclusion = new object();

        private EventHandler<EventArgs>? changed;
        private EventHandler<RepositoryUpdateEventArgs<TKey, TValue>>? itemChanged;
    }
}
