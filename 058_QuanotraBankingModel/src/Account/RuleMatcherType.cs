namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The possible matcher types
    /// </summary>
    public enum RuleMatcherType
    {
        /// <summary>
        /// Node type
        /// </summary>
        Node,
        /// <summary>
        /// Leaf type
        /// </summary>
        Leaf
    }
}
