/*
 * A financial institution outside SEPA, identified either by BIC or by name and address with an
 * optional bank code.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    using Quanotra.Common.Support.Extensions;
    using Quanotra.Pain.Generator.Tools;

    public sealed class InternationalFinancialInstitution : FinancialInstitution
    {
        public InternationalFinancialInstitution(Bic bic)
                : base(bic)
        {
        }

        public InternationalFinancialInstitution(ExtendedSwiftString1To70 name, Address address)
                : base(name, address, null, null, null)
        {
            // These checks run only after the base constructor, since C# executes the base call
            // first.
            ExceptionThrower.ThrowIfNull(name, "name");
            ExceptionThrower.ThrowIfNull(address, "address");
        }

        /// <summary>
        /// The bank code type defaults to null. Note that the base receives the type before the
        /// code, the reverse of this parameter order.
        /// </summary>
        public InternationalFinancialInstitution(ExtendedSwiftString1To70 name, Address address, ExtendedSwiftString1To35 bankCode, BankCodeType bankCodeType = null)
                : base(name, address, bankCodeType, bankCode, null)
        {
            ExceptionThrower.ThrowIfNull(name, "name");
            ExceptionThrower.ThrowIfNull(address, "address");
            ExceptionThrower.ThrowIfNull(bankCode, "bankCode");
        }
    }
}
