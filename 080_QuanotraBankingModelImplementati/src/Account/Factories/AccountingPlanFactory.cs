/*
 * Builds accounting plans in two forms. The IBAN form takes a full set of accounting settings plus
 * rules, and the BVR form takes a single transit setting. The constructor gives the Factory base a
 * converter that picks the concrete plan class from the JSON Type field. It also adds converters
 * that hand nested accounting settings and transaction rules to their own factories. The two
 * Create methods build the concrete plans directly from values.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.Collections.Generic;
using System.Globalization;

namespace Quanotra.Banking.Model.Implementation.Account.Factories
{
    internal class AccountingPlanFactory : Factory<IAccountingPlan, AccountingPlan>, IAccountingPlanFactory
    {
        public AccountingPlanFactory()
            : base(
                  new LambdaConverter<AccountingPlan>((jo, serializer) =>
                  {
                      // The Type string is turned into a BankAccountType that decides the concrete
                      // class. For example, a Type naming the Iban member reads the whole object
                      // into IbanAccountingPlan, using the serializer passed to the lambda.
                      var type = ((string)jo["Type"]).ToEnum<BankAccountType>();

                      switch (type)
                      {
                          case BankAccountType.Iban:
                              return jo.ToObject<IbanAccountingPlan>(serializer);

                          case BankAccountType.Bvr:
                              return jo.ToObject<BvrAccountingPlan>(serializer);

                          // Any other BankAccountType value stops the read with an
                          // ArgumentException that names the value.
                          default:
                              throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Bank account type {0} not supported", type));
                      }
                  }),
                  new FactoryElementConverter<IAccountingSettingsFactory, IAccountingSettings>(),
                  new FactoryElementConverter<ITransactionRuleFactory, ITransactionRule>()
              )
        {
        }

        public IIbanAccountingPlan CreateIban(string templateIdentification,
            IAccountingSettings assets,
            IAccountingSettings cash,
            IAccountingSettings transitUnknownDebits,
            IAccountingSettings transitUnknownCredits,
            IAccountingSettings transitIssuedDebits,
            IAccountingSettings transitIssuedSalaryDebits,
            IAccountingSettings charges,
            IAccountingSettings positiveInterests,
            IAccountingSettings negativeInterests,
            IEnumerable<ITransactionRule> rules)
        {
            return new IbanAccountingPlan(templateIdentification, assets, cash, transitUnknownDebits, transitUnknownCredits, transitIssuedDebits, transitIssuedSalaryDebits, charges, positiveInterests, negativeInterests, rules);
        }

        public IBvrAccountingPlan CreateBvr(string templateIdentification, IAccountingSettings transitIssuedCredits)
        {
            return new BvrAccountingPlan(templateIdentification, transitIssuedCredits);
        }
    }
}
