/*
 * Produces IIbanResponse values as IbanResponse objects through the shared Factory base, which is
 * given converter pairs so the nested IPayBank and IPayAddress members map to PayBank and
 * PayAddress.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Pay;
using Quanotra.Banking.Model.Pay.Factories;

namespace Quanotra.Banking.Model.Implementation.Pay.Factories
{
    internal sealed class IbanResponseFactory :
                          Factory<IIbanResponse, IbanResponse>,
                          IIbanResponseFactory,
                          IJsonSerializable<IIbanResponse>
    {
        public IbanResponseFactory()
            : base(
                new InterfaceConverter<IPayBank, PayBank>(),
                new InterfaceConverter<IPayAddress, PayAddress>()
                  )
        {
        }
    }
}
