namespace Quanotra.Net.Utilities;

public enum ValidationRule
{
    /// <summary>
    /// Strict is the default value of the enum.
    /// </summary>
    Strict,
    AcceptEmpty,
    AcceptNullOrEmpty,
}
