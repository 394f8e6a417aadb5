/*
 * Produces IUpdatesResponse values as UpdatesResponse objects through the shared Factory base. The
 * base is given one interface-to-class converter pair for each nested type the response can carry,
 * from EBICS and CLX servers down to order type configurations and the bank signing service.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Implementation.Account;
using Quanotra.Banking.Model.Pay;
using Quanotra.Banking.Model.Pay.Factories;

namespace Quanotra.Banking.Model.Implementation.Pay.Factories
{
    internal sealed class UpdatesResponseFactory :
                          Factory<IUpdatesResponse, UpdatesResponse>,
                          IUpdatesResponseFactory,
                          IJsonSerializable<IUpdatesResponse>
    {
        /// <summary>
        /// ClxServerUrls and ClxApiVersions are registered separately from ClxServer, as are order
        /// type configurations and the signing service from PayEbicsServer, one pair per nested
        /// type.
        /// </summary>
        public UpdatesResponseFactory()
            : base(
                new InterfaceConverter<IPayEbicsServer, PayEbicsServer>(),
                new InterfaceConverter<IClxServer, ClxServer>(),
                new InterfaceConverter<IClxServerUrls, ClxServerUrls>(),
                new InterfaceConverter<IClxApiVersions, ClxApiVersions> (),
                new InterfaceConverter<IEBankingPlatform, EBankingPlatform>(),
                new InterfaceConverter<IEbicsBankSigningService, EbicsBankSigningService>(),
                new InterfaceConverter<IEbicsOrderTypeConfiguration, EbicsOrderTypeConfiguration>()
                  )
        {
        }
    }
}
