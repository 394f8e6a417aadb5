/*
 * Leaf of the rule-matcher tree: a single test made of a field name, a predicate and a string
 * value. The base constructor call fixes Type to RuleMatcherType.Leaf, and all three values are
 * stored as given.
 */
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Model.Implementation.Account
{
    internal class TransactionRuleMatcherLeaf : TransactionRuleMatcher, ITransactionRuleMatcherLeaf
    {
        public TransactionRuleMatcherLeaf(RuleMatcherFieldName fieldName, RuleMatcherPredicate predicate, string value) : base(RuleMatcherType.Leaf)
        {
            this.FieldName = fieldName;
            this.Predicate = predicate;
            this.Value = value;
        }

        public RuleMatcherFieldName FieldName { get; }
        public RuleMatcherPredicate Predicate { get; }
        public string Value { get; }
    }
}
