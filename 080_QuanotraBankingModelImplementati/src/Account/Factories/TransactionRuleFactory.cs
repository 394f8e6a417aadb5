/*
 * Creates transaction rules that pair a title with a matcher and accounting settings.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;

namespace Quanotra.Banking.Model.Implementation.Account.Factories
{
    internal class TransactionRuleFactory : Factory<ITransactionRule, TransactionRule>, ITransactionRuleFactory
    {
        /// <summary>
        /// For JSON, the matcher and the settings are each handed to their own factory through
        /// element converters given to the Factory base.
        /// </summary>
        public TransactionRuleFactory() : base(
                  new FactoryElementConverter<ITransactionRuleMatcherFactory, ITransactionRuleMatcher>(),
                  new FactoryElementConverter<IAccountingSettingsFactory, IAccountingSettings>()
              )
        {
        }

        /// <summary>
        /// Passes the matcher and the settings on as given.
        /// </summary>
        public ITransactionRule Create(string title, ITransactionRuleMatcher matcher, IAccountingSettings settings)
        {
            return new TransactionRule(title, matcher, settings);
        }
    }
}
