namespace Quanotra.Net.Utilities;

/// <summary>
/// A value together with the outcome of the optimistic update that produced it.
/// </summary>
public readonly record struct Optimistic<T>(T Value, OptimisticStatus Status);
