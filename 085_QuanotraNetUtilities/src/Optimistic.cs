using System;

namespace Quanotra.Net.Utilities;

/// <summary>
/// <para>
/// Provides factory helpers for <see cref="Optimistic{T}"/> wrappers used in optimistic
/// concurrency flows. Choose <see cref="Unchanged{T}(T)"/>, <see cref="Mismatched{T}(T)"/>
/// or <see cref="Updated{T}(T)"/> to report the outcome of an operation to callers. When
/// tracking entity mutations you can also rely on <see cref="From{T}(T, T)"/> to derive the
/// equivalent status based on value inequality.
/// </para>
/// </summary>
public static class Optimistic
{
    /// <summary>
    /// Creates an <see cref="Optimistic{T}"/> wrapper with an explicit optimistic lock status.
    /// </summary>
    public static Optimistic<T> From<T>(T value, OptimisticStatus status)
    {
        return new(value, status);
    }

    /// <summary>
    /// Derives the status by comparing the old and the new value: when the old value is
    /// <see langword="null"/> or differs from the new value (neither the same reference nor
    /// equal), the new value is returned as <see cref="OptimisticStatus.Updated"/>; otherwise,
    /// the old value is returned as <see cref="OptimisticStatus.Unchanged"/>.
    /// </summary>
    public static Optimistic<T> From<T>(T oldValue, T newValue) where T : class, IEquatable<T>
    {
        // Returns the old instance when nothing changed, so callers keep the reference they
        // already had; a null old value always counts as updated.
        return oldValue == null || (oldValue != newValue && !oldValue.Equals(newValue))
            ? Updated(newValue)
            : Unchanged(oldValue);
    }

    /// <summary>
    /// Creates an optimistic wrapper signalling a mismatch, which typically triggers a
    /// retry at the client layer.
    /// </summary>
    public static Optimistic<T> Mismatched<T>(T value)
    {
        // Mismatched means the optimistic lock failed, unlike Unchanged, which means it succeeded
        // with no change.
        return From(value, OptimisticStatus.Mismatched);
    }

    /// <summary>
    /// <para>
    /// Forms an optimistic wrapper indicating no change was observed, mirroring the case
    /// where an optimistic lock succeeded and no further action is required.
    /// </para>
    /// <para>
    /// OptimisticStatus.Unchanged represents a successful lock with no changes; consumers
    /// should avoid acting on the value when lock succeeds with no change. This should
    /// not be confused with a failed lock requiring a retry (OptimisticStatus.Mismatched).
    /// </para>
    /// </summary>
    public static Optimistic<T> Unchanged<T>(T value)
    {
        return From(value, OptimisticStatus.Unchanged);
    }

    /// <summary>
    /// Creates an optimistic wrapper for values that should trigger an update on the
    /// client, for example when a commit previously failed and the new state must be
    /// pushed downstream.
    /// </summary>
    public static Optimistic<T> Updated<T>(T value)
    {
        return From(value, OptimisticStatus.Updated);
    }
}
