namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The possible operators for a matching node
    /// </summary>
    public enum RuleMatcherOperator
    {
        /// <summary>
        /// AND
        /// </summary>
        And,
        /// <summary>
        /// OR
        /// </summary>
        Or
    }
}
