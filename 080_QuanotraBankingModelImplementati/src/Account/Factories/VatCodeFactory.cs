using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;

namespace Quanotra.Banking.Model.Implementation.Account.Factories
{
    /// <summary>
    /// Creates VAT codes. The rate is read from JSON through the VAT rate factory.
    /// </summary>
    internal class VatCodeFactory : Factory<IVatCode, VatCode>, IVatCodeFactory
    {
        public VatCodeFactory()
            : base(
                  new FactoryElementConverter<IVatRateFactory, IVatRate>()
              )
        {
        }

        public IVatCode Create(string code, string name, IVatRate rate)
        {
            return new VatCode(code, name, rate);
        }
    }
}
