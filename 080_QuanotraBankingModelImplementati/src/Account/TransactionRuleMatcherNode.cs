/*
 * Inner node of the rule-matcher tree that pairs a logic operator with a sequence of sub-matchers,
 * each a leaf or another node. Type is fixed to RuleMatcherType.Node. The sequence is kept by
 * reference, and nothing here rejects an empty or null one.
 */
using System.Collections.Generic;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Model.Implementation.Account
{
    internal class TransactionRuleMatcherNode : TransactionRuleMatcher, ITransactionRuleMatcherNode
    {
        public TransactionRuleMatcherNode(RuleMatcherOperator logicOperator, IEnumerable<ITransactionRuleMatcher> subMatchers) : base(RuleMatcherType.Node)
        {
            this.LogicOperator = logicOperator;
            this.SubMatchers = subMatchers;
        }

        public RuleMatcherOperator LogicOperator { get; }
        public IEnumerable<ITransactionRuleMatcher> SubMatchers { get; }
    }
}
