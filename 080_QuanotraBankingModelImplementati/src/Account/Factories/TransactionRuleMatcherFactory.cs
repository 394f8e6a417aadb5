using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.Collections.Generic;

namespace Quanotra.Banking.Model.Implementation.Account.Factories
{
    /// <summary>
    /// Creates rule matchers. The "Type" field of the JSON decides between a leaf and a node; the
    /// sub matchers of a node are read the same way, so trees of any depth come back.
    /// </summary>
    internal class TransactionRuleMatcherFactory : Factory<ITransactionRuleMatcher, TransactionRuleMatcher>, ITransactionRuleMatcherFactory
    {
        public TransactionRuleMatcherFactory()
            : base(
                  new LambdaConverter<TransactionRuleMatcher>(ReadMatcher),
                  new LambdaConverter<ITransactionRuleMatcher>(ReadMatcher)
              )
        {
        }

        private static object ReadMatcher(JObject jo, JsonSerializer serializer)
        {
            return ((string)jo["Type"]).ToEnum<RuleMatcherType>() == RuleMatcherType.Node
                ? jo.ToObject<TransactionRuleMatcherNode>(serializer)
                : (object)jo.ToObject<TransactionRuleMatcherLeaf>(serializer);
        }

        public ITransactionRuleMatcher CreateNode(RuleMatcherOperator logicOperator, IEnumerable<ITransactionRuleMatcher> subMatchers)
        {
            return new TransactionRuleMatcherNode(logicOperator, subMatchers);
        }

        public ITransactionRuleMatcher CreateLeaf(RuleMatcherFieldName fieldName, RuleMatcherPredicate predicate, string value)
        {
            return new TransactionRuleMatcherLeaf(fieldName, predicate, value);
        }
    }
}
