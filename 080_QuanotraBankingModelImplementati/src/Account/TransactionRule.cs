/*
 * Immutable rule that pairs a title with a matcher and the accounting settings attached to it. The
 * matcher is either a leaf test or a node over sub-matchers, and the constructor stores all three
 * values as given.
 */
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Model.Implementation.Account
{
    internal class TransactionRule : ITransactionRule
    {
        public TransactionRule(string title, ITransactionRuleMatcher matcher, IAccountingSettings settings)
        {
            this.Title = title;
            this.Matcher = matcher;
            this.Settings = settings;        
        }

        public string Title { get; }
        public ITransactionRuleMatcher Matcher { get; }
        public IAccountingSettings Settings { get; }
    }
}
