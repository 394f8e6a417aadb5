namespace Quanotra.Banking.Model
{
    /// <summary>
    /// Tri-state boolean: default, true, false
    /// </summary>
    public enum DefaultableBoolean
    {
        /// <summary>
        /// Bool value is not provided
        /// </summary>
        Default,
        /// <summary>
        /// Bool value is true
        /// </summary>
        True,
        /// <summary>
        /// Bool value is false
        /// </summary>
        False
    }
}
