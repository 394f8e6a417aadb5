using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;

using System.Collections.Generic;

namespace Quanotra.Banking.Model.Implementation.Account.Factories
{
    /// <summary>
    /// Creates VAT rates. The time rates of the timeline are read from JSON through their own factory.
    /// </summary>
    internal class VatRateFactory : Factory<IVatRate, VatRate>, IVatRateFactory
    {
        public VatRateFactory()
            : base(
                  new FactoryElementConverter<ITimeRateFactory, ITimeRate>()
              )
        {
        }

        public IVatRate Create(IEnumerable<ITimeRate> timeline, bool? isTdfn)
        {
            return new VatRate(timeline, isTdfn);
        }
    }
}
