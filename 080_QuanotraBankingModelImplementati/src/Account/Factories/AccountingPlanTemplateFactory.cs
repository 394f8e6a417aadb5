/*
 * Builds accounting plan templates, which bundle dates, currencies, accounts, VAT data, analytic
 * codes and periods. The constructor gives the Factory base one converter per nested element type.
 * Each converter hands its element to that element's own factory, so a template read from JSON
 * gets its configuration, accounts, currencies, rates, codes and periods from those factories.
 * Create builds a template straight from values.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;

using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Implementation.Account.Factories
{
    internal class AccountingPlanTemplateFactory : Factory<IAccountingPlanTemplate, AccountingPlanTemplate>, IAccountingPlanTemplateFactory
    {
        public AccountingPlanTemplateFactory()
            : base(
                  new FactoryElementConverter<IAccountingPlanTemplateConfigurationFactory, IAccountingPlanTemplateConfiguration>(),
                  new FactoryElementConverter<IAccountingAccountFactory, IAccountingAccount>(),
                  new FactoryElementConverter<IForeignCurrencyFactory, IForeignCurrency>(),
                  new FactoryElementConverter<ITimeRateFactory, ITimeRate>(),
                  new FactoryElementConverter<IVatRateFactory, IVatRate>(),
                  new FactoryElementConverter<IVatCodeFactory, IVatCode>(),
                  new FactoryElementConverter<IAnalyticCodeFactory, IAnalyticCode>(),
                  new FactoryElementConverter<IAccountingPeriodFactory, IAccountingPeriod>()
              )
        {
        }

        /// <summary>
        /// Passes the collections on as the same references. Nothing is checked here, including
        /// whether endDate falls after startDate.
        /// </summary>
        public IAccountingPlanTemplate Create(string identification,
            DateTime startDate,
            DateTime endDate,
            string currency,
            IEnumerable<IForeignCurrency> foreignCurrencies,
            IAccountingPlanTemplateConfiguration configuration,
            IEnumerable<IAccountingAccount> accounts,
            IEnumerable<IVatRate> vatRates,
            IEnumerable<IVatCode> vatCodes,
            IEnumerable<IAnalyticCode> analyticCodes,
            IEnumerable<IAccountingPeriod> periods,
            string filePath,
            string hashCode)
        {
            // The constant false fills a constructor argument between filePath and hashCode that
            // callers of this method cannot set. Every template made here gets that flag as false.
            return new AccountingPlanTemplate(
                identification,
                startDate,
                endDate,
                currency,
                foreignCurrencies,
                configuration,
                accounts,
                vatRates,
                vatCodes,
                analyticCodes,
                periods,
                filePath,
                false,
                hashCode
            );
        }
    }
}
