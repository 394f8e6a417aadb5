/*
 * Abstract base of the rule-matcher tree that records which kind of matcher an instance is. The
 * leaf and node subclasses fix Type in their constructors, so code can switch on Type.
 */
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Model.Implementation.Account
{
    internal abstract class TransactionRuleMatcher : ITransactionRuleMatcher
    {
        public TransactionRuleMatcher(RuleMatcherType type)
        {
            this.Type = type;
        }
        public RuleMatcherType Type { get; }
    }
}
