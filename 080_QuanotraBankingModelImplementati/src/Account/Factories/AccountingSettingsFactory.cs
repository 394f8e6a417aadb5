/*
 * Creates accounting settings in four variants: default, cash, assets and rule. All of them are
 * returned as IAccountingSettings. For JSON, the constructor gives the Factory base a converter
 * that reads the Type field and deserializes into the matching concrete class. The Create methods
 * build each variant directly from values.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.Globalization;

namespace Quanotra.Banking.Model.Implementation.Account.Factories
{
    internal class AccountingSettingsFactory : Factory<IAccountingSettings, AccountingSettings>, IAccountingSettingsFactory
    {
        public AccountingSettingsFactory() : base(
            new LambdaConverter<AccountingSettings>((jo, serializer) =>
            {
                // Each of the four enum members maps to one concrete class. For example, a Type
                // naming the Cash member yields CashAccountingSettings, read with the serializer
                // handed to the lambda.
                var type = ((string)jo["Type"]).ToEnum<AccountingSettingsType>();

                switch (type)
                {
                    case AccountingSettingsType.Default:
                        return jo.ToObject<DefaultAccountingSettings>(serializer);

                    case AccountingSettingsType.Cash:
                        return jo.ToObject<CashAccountingSettings>(serializer);

                    case AccountingSettingsType.Assets:
                        return jo.ToObject<AssetsAccountingSettings>(serializer);

                    case AccountingSettingsType.Rule:
                        return jo.ToObject<RuleAccountingSettings>(serializer);

                    // Any AccountingSettingsType value outside these four cases throws an
                    // ArgumentException with the value in the message.
                    default:
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Accounting settings type {0} not supported", type));
                }
            })
        )
        {
        }

        public IAccountingSettings CreateDefault(string accountNumber, bool ignore, string labelTemplate)
        {
            return new DefaultAccountingSettings(accountNumber, ignore, labelTemplate);
        }

        /// <summary>
        /// Cash settings keep separate ignore flags and label templates for deposits and for
        /// withdrawals, unlike the single pair taken by CreateDefault.
        /// </summary>
        public IAccountingSettings CreateCash(string accountNumber, bool depositIgnore, bool withdrawalIgnore, string depositLabelTemplate, string withdrawalLabelTemplate)
        {
            return new CashAccountingSettings(accountNumber, depositIgnore, withdrawalIgnore, depositLabelTemplate, withdrawalLabelTemplate);
        }

        /// <summary>
        /// Takes only an account number. This method sets no ignore flag or label template for
        /// assets settings.
        /// </summary>
        public IAccountingSettings CreateAssets(string accountNumber)
        {
            return new AssetsAccountingSettings(accountNumber);
        }

        /// <summary>
        /// The rule variant adds VAT code, an optional VAT rate and an analytic code to the default
        /// pair of ignore flag and label template.
        /// </summary>
        public IAccountingSettings CreateRule(string accountNumber, bool ignore, string labelTemplate, string vatCode, decimal? vatRate, string analyticCode)
        {
            return new RuleAccountingSettings(accountNumber, ignore, labelTemplate, vatCode, vatRate, analyticCode);
        }
    }
}
