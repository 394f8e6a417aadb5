using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Model.Account.Factories
{
    /// <summary>
    /// The ITransactionRuleFactory interface
    /// </summary>
    public interface ITransactionRuleFactory : IJsonSerializable<ITransactionRule>
    {
        /// <summary>
        /// Create a new ITransactionRule instance
        /// </summary>
        /// <param name="title">The rule title</param>
        /// <param name="matcher">The rule matcher</param>
        /// <param name="settings">The associated accounting settings</param>
        /// <returns>An instance of ITransactionRule</returns>
        ITransactionRule Create(string title, ITransactionRuleMatcher matcher, IAccountingSettings settings);
    }
    
    /// <summary>
    /// The ITransactionRuleMatcherFactory interface
    /// </summary>
    public interface ITransactionRuleMatcherFactory : IJsonSerializable<ITransactionRuleMatcher>
    {
        /// <summary>
        /// Create a new ITransactionRuleMatcher node instance
        /// </summary>
        /// <param name="logicOperator">The logic operator</param>
        /// <param name="subMatchers">The sub matchers</param>
        /// <returns>An instance of ITransactionRuleMatcher</returns>
        ITransactionRuleMatcher CreateNode(RuleMatcherOperator logicOperator, System.Collections.Generic.IEnumerable<ITransactionRuleMatcher> subMatchers);
        
        /// <summary>
        /// Create a new ITransactionRuleMatcher leaf instance
        /// </summary>
        /// <param name="fieldName">The field name</param>
        /// <param name="predicate">The predicate</param>
        /// <param name="value">The value</param>
        /// <returns>An instance of ITransactionRuleMatcher</returns>
        ITransactionRuleMatcher CreateLeaf(RuleMatcherFieldName fieldName, RuleMatcherPredicate predicate, string value);
    }
}
