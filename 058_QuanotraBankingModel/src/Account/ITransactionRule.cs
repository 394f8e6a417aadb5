namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// A user rule to manage transactions from a bank statement
    /// </summary>
    public interface ITransactionRule
    {
        /// <summary>
        /// Gets the rule title
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Gets the rule matcher
        /// </summary>
        ITransactionRuleMatcher Matcher { get; }

        /// <summary>
        /// Gets the associated accounting settings
        /// </summary>
        IAccountingSettings Settings { get; }
    }

    /// <summary>
    /// A user rule matcher
    /// </summary>
    public interface ITransactionRuleMatcher
    {
        /// <summary>
        /// Gets the matcher type
        /// </summary>
        RuleMatcherType Type { get; }
    }

    /// <summary>
    /// A user rule matcher leaf
    /// </summary>
    public interface ITransactionRuleMatcherLeaf : ITransactionRuleMatcher
    {
        /// <summary>
        /// Gets the field name
        /// </summary>
        RuleMatcherFieldName FieldName { get; }

        /// <summary>
        /// Gets the predicate
        /// </summary>
        RuleMatcherPredicate Predicate { get; }

        /// <summary>
        /// Gets the value
        /// </summary>
        string Value { get; }
    }
    
    /// <summary>
    /// A user rule matcher node
    /// </summary>
    public interface ITransactionRuleMatcherNode : ITransactionRuleMatcher
    {
        /// <summary>
        /// Gets the logic operator
        /// </summary>
        RuleMatcherOperator LogicOperator { get; }

        /// <summary>
        /// Gets the sub matchers
        /// </summary>
        System.Collections.Generic.IEnumerable<ITransactionRuleMatcher> SubMatchers { get; }
    }
}
