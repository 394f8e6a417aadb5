/*
 * Holds a bank's identifying data immutably. The With methods replace the BIC, bank code or bank
 * code type by building a new instance that copies the other four values, so callers must keep the
 * returned object.
 */
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Model.Implementation.Payment
{
    internal sealed class FinancialInstitution : IFinancialInstitution
    {
        public FinancialInstitution(string name, IAddress address, string bic, string bankCodeType, string bankCode)
        {
            this.Name = name;
            this.Address = address;
            this.Bic = bic;
            this.BankCodeType = bankCodeType;
            this.BankCode = bankCode;
        }


        /// <summary>
        /// Name and Address have no With method and always travel unchanged; Address is shared by
        /// reference with the copy.
        /// </summary>
        public IFinancialInstitution WithBic(string bic)
        {
            return new FinancialInstitution(this.Name, this.Address, bic, this.BankCodeType, this.BankCode);
        }

        /// <summary>
        /// Bank code and its type are separate slots, and changing one leaves the other as it was.
        /// A caller that needs both changed chains WithBankCode and WithBankCodeType.
        /// </summary>
        public IFinancialInstitution WithBankCode(string bankCode)
        {
            return new FinancialInstitution(this.Name, this.Address, this.Bic, this.BankCodeType, bankCode);
        }

        public IFinancialInstitution WithBankCodeType(string bankCodeType)
        {
            return new FinancialInstitution(this.Name, this.Address, this.Bic, bankCodeType, this.BankCode);
        }

        public string Name { get; }
        public IAddress Address { get; }
        public string Bic { get; }
        public string BankCodeType { get; }
        public string BankCode { get; }
    }
}
