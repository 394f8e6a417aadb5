namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The possible predicates for a matching leaf
    /// </summary>
    public enum RuleMatcherPredicate
    {
        /// <summary>
        /// CONTAINS
        /// </summary>
        Contains,
        /// <summary>
        /// DOES NOT CONTAIN
        /// </summary>
        DoesNotContain,
        /// <summary>
        /// IS EQUAL TO
        /// </summary>
        IsEqualTo,
        /// <summary>
        /// IS DIFFERENT THAN
        /// </summary>
        IsDifferentThan,
        /// <summary>
        /// IS GREATER THAN
        /// </summary>
        IsGreaterThan,
        /// <summary>
        /// IS GREATER OR EQUAL THAN
        /// </summary>
        IsGreaterOrEqualThan,
        /// <summary>
        /// IS LESS THAN
        /// </summary>
        IsLessThan,
        /// <summary>
        /// IS LESS OR EQUAL THAN
        /// </summary>
        IsLessOrEqualThan,
        /// <summary>
        /// IS EMPTY
        /// </summary>
        IsEmpty,
        /// <summary>
        /// MATCHES THE .NET REGEX
        /// </summary>
        Matches
    }
}
