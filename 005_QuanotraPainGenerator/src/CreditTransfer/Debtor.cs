/*
 * Read-only holder for the paying party: its name, the account to debit and its bank. It writes no
 * XML of its own; its values are read through the properties.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    using Quanotra.Common.Support.Extensions;
    using Quanotra.Pain.Generator.Tools;

    /// <summary>
    /// Payer: its name, the account debited and its bank.
    /// </summary>
    public sealed class Debtor
    {
        /// <summary>
        /// Name and account are required and throw ArgumentNullException when null.
        /// financialInstitution is stored without a check.
        /// </summary>
        public Debtor(ExtendedSwiftString1To70 name, Account account, FinancialInstitution financialInstitution)
        {
            ExceptionThrower.ThrowIfNull(name, "name");
            ExceptionThrower.ThrowIfNull(account, "account");

            this.name = name;
            this.account = account;
            this.financialInstitution = financialInstitution;
        }

        public ExtendedSwiftString1To70 Name
        {
            get
            {
                return this.name;
            }
        }

        public Account Account
        {
            get
            {
                return this.account;
            }
        }

        /// <summary>
        /// May be null, because the constructor accepts a null bank; readers must allow for that.
        /// </summary>
        public FinancialInstitution FinancialInstitution
        {
            get
            {
                return this.financialInstitution;
            }
        }

        private readonly ExtendedSwiftString1To70 name;
        private readonly Account account;
        private readonly FinancialInstitution financialInstitution;
    }
}
