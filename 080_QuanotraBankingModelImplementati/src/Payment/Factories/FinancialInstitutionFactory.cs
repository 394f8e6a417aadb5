/*
 * Builds IFinancialInstitution values from one group of identifiers at a time, passing null for
 * each constructor argument the chosen method does not take, and registers an address converter
 * with the Factory base.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;

namespace Quanotra.Banking.Model.Implementation.Payment.Factories
{
    internal sealed class FinancialInstitutionFactory : Factory<IFinancialInstitution, FinancialInstitution>, IFinancialInstitutionFactory
    {
        public FinancialInstitutionFactory()
            : base
            (
                new InterfaceConverter<IAddress, Address>()
            )
        {
        }

        public IFinancialInstitution CreateFromBic(string bic)
        {
            return new FinancialInstitution(
                null,
                null,
                bic,
                null,
                null
            );
        }

        /// <summary>
        /// Sets both bank code fields together; name, address and BIC stay null.
        /// </summary>
        public IFinancialInstitution CreateFromBankCode(string bankCodeType, string bankCode)
        {
            return new FinancialInstitution(
                null,
                null,
                null,
                bankCodeType,
                bankCode
            );
        }

        public IFinancialInstitution CreateFromGeneralities(string name, IAddress address)
        {
            return new FinancialInstitution(
                name,
                address,
                null,
                null,
                null
            );
        }

        /// <summary>
        /// Fills name, address and both bank code fields but passes null for the BIC, since this
        /// method has no BIC parameter. Call WithBic on the result to add one.
        /// </summary>
        public IFinancialInstitution CreateFromAll(string name, IAddress address, string bankCodeType, string bankCode)
        {
            return new FinancialInstitution(
                name,
                address,
                null,
                bankCodeType,
                bankCode
            );
        }
    }
}
