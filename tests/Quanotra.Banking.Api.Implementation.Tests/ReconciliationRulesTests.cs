/*
 * Tests that an accounting plan's transaction rule is matched against a statement detail that has
 * no counterparty data. Each test registers the base and model implementations and builds a rule,
 * a plan and a detail through factories from the InterfaceProvider. It then calls
 * IdentifyMatchingRule with a user config and expects the rule's name back in MatchingRule. The
 * first test uses a single leaf matcher, and the second wraps that same leaf in an Or node.
 */
using Quanotra.Banking.Api.Implementation.Commands.Helpers.Reconciliation;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Implementation;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;
using Quanotra.Banking.Model.Implementation;
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Model.Statement.Factories;
using Xunit;

namespace Quanotra.Banking.Api.Implementation.Tests
{
    /// <summary>
    /// A plan's rules applied to a statement detail.
    /// </summary>
    public sealed class ReconciliationRulesTests
    {
        [Fact]
        public void ADetailWithoutCounterpartyHasAnEmptyName()
        {
            // Both initializers run before any Provide call, because the factories used below are
            // looked up through InterfaceProvider.
            BaseInterfaceInitializer.Initialize();
            ModelInterfaceInitializer.Initialize();
            // The only criterion is that the other party's name is empty, with an empty comparison
            // value, so a detail without a counterparty should satisfy it.
            var rule = InterfaceProvider.Provide<ITransactionRuleFactory>().Create("No name",
                InterfaceProvider.Provide<ITransactionRuleMatcherFactory>().CreateLeaf(RuleMatcherFieldName.OtherPartyName, RuleMatcherPredicate.IsEmpty, ""), null);
            // The rule array is the plan's last argument, and every other plan field is left null,
            // so this rule is the only one the plan can return.
            var plan = InterfaceProvider.Provide<IAccountingPlanFactory>().CreateIban("t1", null, null, null, null, null, null, null, null, null, new[] { rule });
            // The detail's counterparty fields are all null, which is the case the leaf's IsEmpty
            // predicate has to treat as an empty name.
            var detail = InterfaceProvider.Provide<IStatementTransactionDetailFactory>().Create("d1", default(TransactionStatus), default(TransactionType), null,
                true, null, null, null, null, null, null, null, null);

            var matched = detail.IdentifyMatchingRule(InterfaceProvider.Provide<IUserConfigFactory>().Create("Acme"), plan);

            // MatchingRule carries the rule's name, so the expected value is the first argument
            // given to ITransactionRuleFactory.Create.
            Assert.Equal("No name", matched.MatchingRule);
        }

        [Fact]
        public void AnOrRuleWithoutADirectionCriterionIsMatched()
        {
            BaseInterfaceInitializer.Initialize();
            ModelInterfaceInitializer.Initialize();
            var matchers = InterfaceProvider.Provide<ITransactionRuleMatcherFactory>();
            // The Or node has a single child and no criterion on the transaction's direction, so
            // the node should match exactly when its one leaf does.
            var rule = InterfaceProvider.Provide<ITransactionRuleFactory>().Create("No name", matchers.CreateNode(RuleMatcherOperator.Or,
                new[] { matchers.CreateLeaf(RuleMatcherFieldName.OtherPartyName, RuleMatcherPredicate.IsEmpty, "") }), null);
            var plan = InterfaceProvider.Provide<IAccountingPlanFactory>().CreateIban("t1", null, null, null, null, null, null, null, null, null, new[] { rule });
            var detail = InterfaceProvider.Provide<IStatementTransactionDetailFactory>().Create("d1", default(TransactionStatus), default(TransactionType), null,
                true, null, null, null, null, null, null, null, null);

            Assert.Equal("No name", detail.IdentifyMatchingRule(InterfaceProvider.Provide<IUserConfigFactory>().Create("Acme"), plan).MatchingRule);
        }
    }
}
