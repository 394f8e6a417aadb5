/*
 * Immutable description of an EBICS server: name, protocol version, host id, platform, URL,
 * signature types and a map from order types to strings. It can also hold extra order types,
 * per-order-type configurations and a bank signing service. GetAllSupportedOrderTypes merges the
 * two order-type maps into a new dictionary on each call.
 */
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Model.Implementation.Account
{
    public class EbicsServer : IEbicsServer
    {
        /// <summary>
        /// The last three parameters default to null, so those properties may be null. The
        /// dictionaries are kept by reference, so changes the caller makes later show through the
        /// properties.
        /// </summary>
        public EbicsServer(
            string name,
            string ebicsVersion,
            string hostId,
            PlatformType platformType,
            bool useCertificates,
            string url,
            EbicsSignatureTypes supportedSignatures,
            Dictionary<EbicsOrderType, string> supportedOrderTypes,
            Dictionary<EbicsOrderType, string> additionalSupportedOrderTypes = null,
            Dictionary<EbicsOrderType, IEbicsOrderTypeConfiguration> orderTypeConfigurations = null,
            IEbicsBankSigningService bankSigningService = null)
        {
            this.Name = name;
            this.EbicsVersion = ebicsVersion;
            this.HostId = hostId;
            this.PlatformType = platformType;
            this.UseCertificates = useCertificates;
            this.Url = url;
            this.SupportedSignatures = supportedSignatures;
            this.SupportedOrderTypes = supportedOrderTypes;
            this.AdditionalSupportedOrderTypes = additionalSupportedOrderTypes;
            this.OrderTypeConfigurations = orderTypeConfigurations;            
            this.BankSigningService = bankSigningService;
        }

        /// <summary>
        /// Concatenates SupportedOrderTypes with AdditionalSupportedOrderTypes, treating a null
        /// extra map as empty, and copies the pairs into a new dictionary. For example, two entries
        /// in the main map plus one other order type in the extra map give three entries. A key
        /// present in both maps makes ToDictionary throw ArgumentException, and a null
        /// SupportedOrderTypes makes Concat throw ArgumentNullException.
        /// </summary>
        public Dictionary<EbicsOrderType, string> GetAllSupportedOrderTypes()
        {
            return SupportedOrderTypes
                .Concat(AdditionalSupportedOrderTypes ?? new Dictionary<EbicsOrderType, string>())
                .ToDictionary(pair => pair.Key, pair => pair.Value);
        }

        public string Name { get; }
        public string EbicsVersion { get; }
        public string HostId { get; }
        public PlatformType PlatformType { get; }
        public bool UseCertificates { get; }
        public string Url { get; }
        public EbicsSignatureTypes SupportedSignatures { get; }
        public Dictionary<EbicsOrderType, string> SupportedOrderTypes { get; }
        public Dictionary<EbicsOrderType, string> AdditionalSupportedOrderTypes { get; }
        public Dictionary<EbicsOrderType, IEbicsOrderTypeConfiguration> OrderTypeConfigurations { get; }        
        public IEbicsBankSigningService BankSigningService { get; }
    }
}
