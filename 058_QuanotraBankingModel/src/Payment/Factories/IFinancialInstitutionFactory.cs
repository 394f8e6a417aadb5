/*
 * Builds a financial institution from a BIC, from a bank code with its type, from a name and
 * address, or from all of these except the BIC.
 */
using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Model.Payment.Factories
{
    public interface IFinancialInstitutionFactory : IJsonSerializable<IFinancialInstitution>
    {
        IFinancialInstitution CreateFromBic(string bic);

        IFinancialInstitution CreateFromBankCode(string bankCodeType, string bankCode);

        IFinancialInstitution CreateFromGeneralities(string name, IAddress address);

        IFinancialInstitution CreateFromAll(string name, IAddress address, string bankCodeType, string bankCode);
    }
}
