namespace Quanotra.Net.Utilities;

/// <summary>
/// Outcome of an optimistic update.
/// </summary>
public enum OptimisticStatus
{
    Unchanged,
    Updated,
    Mismatched,
}
