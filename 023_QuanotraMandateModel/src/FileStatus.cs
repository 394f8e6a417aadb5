namespace Quanotra.Mandate.Model
{
    /// <summary>
    /// Values are powers of two, though the enum is not marked as flags.
    /// </summary>
    public enum FileStatus
    {
        Done    = 1,
        Pending = 2,
        Unknown = 4,
    }
}
