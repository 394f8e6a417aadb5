/*
 * A bank with name, address, BIC, and a bank code with its type; each With method takes one value
 * and returns an IFinancialInstitution.
 */
namespace Quanotra.Banking.Model.Payment
{
    public interface IFinancialInstitution
    {
        IFinancialInstitution WithBic(string bic);

        IFinancialInstitution WithBankCode(string bankCode);

        IFinancialInstitution WithBankCodeType(string bankCodeType);

        string Name { get; }

        IAddress Address { get; }

        string Bic { get; }

        string BankCodeType { get; }

        string BankCode { get; }
    }
}
