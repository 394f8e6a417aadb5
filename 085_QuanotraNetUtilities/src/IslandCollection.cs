/*
 * Holds islands by id in an immutable dictionary that ImmutableInterlocked replaces atomically.
 * Concurrent adds and removes therefore need no lock, and readers work on a consistent snapshot.
 * TryAdd keeps the first island for an id, and TryRemove removes only the exact stored instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

#nullable enable

namespace Quanotra.Net.Utilities
{
    public sealed class IslandCollection
    {
        public IslandCollection()
        {
            this.islands = ImmutableDictionary<string, Island>.Empty;
        }

        public IslandCollection(IEnumerable<Island> islands)
        {
            // ToImmutableDictionary throws ArgumentException when two islands share an id.
            this.islands = ImmutableDictionary.ToImmutableDictionary(islands, x => x.Id, x => x);
        }

        /// <summary>
        /// Gets all the registered islands.
        /// </summary>
        public IEnumerable<Island> Islands
        {
            get { return this.islands.Values; }
        }

        public bool TryAdd(Island island)
        {
            if (island is null)
            {
                throw new ArgumentNullException(nameof(island));
            }

            // Returns false and keeps the stored island when the id is already present.
            return ImmutableInterlocked.TryAdd(ref this.islands, island.Id, island);
        }

        public bool TryRemove(Island island)
        {
            if (island is null)
            {
                throw new ArgumentNullException(nameof(island));
            }

            // The entry is compared before it is removed. If the stored island differs from the
            // argument, it is kept and the call throws.
            var removed = false;
            // Update may run the lambda more than once under contention, which is why removed is
            // reset at its start.
            ImmutableInterlocked.Update(ref this.islands, current =>
            {
                removed = false;
                if (!current.TryGetValue(island.Id, out var found))
                {
                    return current;
                }

                // Island does not overload !=, so this is a reference comparison. An equal-valued
                // but different instance therefore throws.
                if (found != island)
                {
                    throw new ArgumentException("Island mismatch.", nameof(island));
                }

                removed = true;
                return current.Remove(island.Id);
            });

            return removed;
        }

        public Island? Find(string id)
        {
            // A null id makes the dictionary throw ArgumentNullException.
            if (this.islands.TryGetValue(id, out var found))
            {
                return found;
            }

            return null;
        }

        // The registered islands, by island id.
        private System.Collections.Immutable.ImmutableDictionary<string, Island> islands;
    }

}
