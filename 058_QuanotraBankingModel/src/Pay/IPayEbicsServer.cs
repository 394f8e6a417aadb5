/*
 * Describes an EBICS server entry: name, version, host id, platform, certificate use, URL,
 * supported signatures and order types, per-order-type settings and a bank signing service.
 */
using System.Collections.Generic;

using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Model.Pay
{
    public interface IPayEbicsServer
    {
        /// <summary>
        /// Converts this entry into the IEbicsServer account model type.
        /// </summary>
        IEbicsServer ToEbicsServer();
        string Name { get; }

        string EbicsVersion { get; }

        string HostId { get; }

        PlatformType PlatformType { get; }

        bool UseCertificates { get; }

        string Url { get; }

        EbicsSignatureTypes SupportedSignatures { get; }

        Dictionary<EbicsOrderType, string> SupportedOrderTypes { get; }

        IEnumerable<IEbicsOrderTypeConfiguration> OrderTypeConfigurations { get; }

        IEbicsBankSigningService BankSigningService { get; }
    }
}
