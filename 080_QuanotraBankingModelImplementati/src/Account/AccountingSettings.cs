/*
 * Accounting settings variants that share one base storing an account number and a settings type.
 * Each subclass passes its own fixed AccountingSettingsType to the base. Each also adds only the
 * fields its kind needs: none for assets, separate deposit and withdrawal ignore flags and label
 * templates for cash, one ignore flag and label template for the default kind, and VAT and
 * analytic data for rules.
 */
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Model.Implementation.Account
{
    /// <summary>
    /// The class is not abstract and its constructor is public, so it can be built directly. In
    /// that case Type is whatever the caller passes, and none of the subclass fields exist.
    /// </summary>
    internal class AccountingSettings : IAccountingSettings
    {
        #region Constructors
        public AccountingSettings(AccountingSettingsType type, string accountNumber)
        {
            this.AccountNumber = accountNumber;
            this.Type = type;
        }
        #endregion

        #region Public Properties
        public string AccountNumber { get; }
        public AccountingSettingsType Type { get; }
        #endregion
    }

    internal class AssetsAccountingSettings : AccountingSettings, IAssetsAccountingSettings
    {
        #region Constructors
        public AssetsAccountingSettings(
            string accountNumber) :
            base(AccountingSettingsType.Assets, accountNumber)
        { }
        #endregion
    }

    internal class CashAccountingSettings : AccountingSettings, ICashAccountingSettings
    {
        #region Constructors
        /// <summary>
        /// Deposits and withdrawals each get their own ignore flag and label template, so one can
        /// be skipped while the other is still booked.
        /// </summary>
        public CashAccountingSettings(
            string accountNumber,
            bool depositIgnore,
            bool withdrawalIgnore,
            string depositLabelTemplate,
            string withdrawalLabelTemplate) :
            base(AccountingSettingsType.Cash, accountNumber)
        {
            this.DepositIgnore = depositIgnore;
            this.WithdrawalIgnore = withdrawalIgnore;
            this.DepositLabelTemplate = depositLabelTemplate;
            this.WithdrawalLabelTemplate = withdrawalLabelTemplate;
        }
        #endregion

        #region Public Properties
        public bool DepositIgnore { get; }
        public bool WithdrawalIgnore { get; }
        public string DepositLabelTemplate { get; }
        public string WithdrawalLabelTemplate { get; }
        #endregion
    }

    internal class DefaultAccountingSettings : AccountingSettings, IDefaultAccountingSettings
    {
        #region Constructors
        /// <summary>
        /// Carries the same ignore flag and label template pair as the rule kind, but has no VAT or
        /// analytic fields.
        /// </summary>
        public DefaultAccountingSettings(
            string accountNumber,
            bool ignore,
            string labelTemplate) :
            base(AccountingSettingsType.Default, accountNumber)
        {
            this.Ignore = ignore;
            this.LabelTemplate = labelTemplate;
        }
        #endregion

        #region Public Properties
        public bool Ignore { get; }
        public string LabelTemplate { get; }
        #endregion
    }

    internal class RuleAccountingSettings : AccountingSettings, IRuleAccountingSettings
    {
        #region Constructors
        /// <summary>
        /// VatRate is nullable and independent of VatCode. Both are stored as given, with no check
        /// that they agree.
        /// </summary>
        public RuleAccountingSettings(
            string accountNumber,
            bool ignore,
            string labelTemplate,
            string vatCode,
            decimal? vatRate,
            string analyticCode) :
            base(AccountingSettingsType.Rule, accountNumber)
        {
            this.Ignore = ignore;
            this.LabelTemplate = labelTemplate;
            this.VatCode = vatCode;
            this.VatRate = vatRate;
            this.AnalyticCode = analyticCode;
        }
        #endregion

        #region Public Properties
        public bool Ignore { get; }
        public string LabelTemplate { get; }
        public string VatCode { get; }
        public decimal? VatRate { get; }
        public string AnalyticCode { get; }
        #endregion
    }
}
