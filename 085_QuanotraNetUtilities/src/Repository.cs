/*
 * Declares the shared parts of repository change notifications: the kind of operation, event
 * arguments that carry the old and new item, either of which may be null, an interface for values
 * keyed by Id, sources of per-item and general change events, and a store that saves
 * asynchronously.
 */
using System;

namespace Quanotra.Net.Utilities;

public enum RepositoryUpdateOp
{
    None,
    Added,
    Replaced,
    Updated,
    Removed,
}

public sealed class RepositoryUpdateEventArgs<TKey, TValue> : EventArgs
{
    public RepositoryUpdateEventArgs(RepositoryUpdateOp op, TValue? oldItem, TValue? newItem)
    {
        this.Op = op;
        this.OldItem = oldItem;
        this.NewItem = newItem;
    }

    public RepositoryUpdateOp Op { get; }

    public TValue? OldItem { get; }

    public TValue? NewItem { get; }
}

public interface IValueId<TKey>
{
    TKey Id { get; }
}

public interface IRepositoryChangeSource<TKey, TValue>
{
    event EventHandler<RepositoryUpdateEventArgs<TKey, TValue>>? ItemChanged;
}

public interface IRepositoryChange
{
    event EventHandler<EventArgs>? Changed;
}

public interface ISaveableStore
{
    System.Threading.Tasks.ValueTask Save();
}
