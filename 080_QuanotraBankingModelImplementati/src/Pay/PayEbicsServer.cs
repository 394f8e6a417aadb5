/*
 * Holds an EBICS server description from an update response and converts it into the account
 * model's IEbicsServer. The constructor stores every argument as given, and the work happens in
 * ToEbicsServer. That method splits the order type dictionary in two and turns the configuration
 * sequence into a dictionary keyed by order type.
 */
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Implementation.Account;
using Quanotra.Banking.Model.Pay;

namespace Quanotra.Banking.Model.Implementation.Pay
{
    public class PayEbicsServer : IPayEbicsServer
    {
        /// <summary>
        /// No argument is checked here; a null supportedOrderTypes is stored but makes
        /// ToEbicsServer throw, because its Where calls do not accept a null source.
        /// </summary>
        public PayEbicsServer(string name, string ebicsVersion, string hostId, PlatformType platformType, bool useCertificates, string url, EbicsSignatureTypes supportedSignatures, Dictionary<EbicsOrderType, string> supportedOrderTypes, IEnumerable<IEbicsOrderTypeConfiguration> orderTypeConfigurations, IEbicsBankSigningService bankSigningService)
        {
            this.Name = name;
            this.EbicsVersion = ebicsVersion;
            this.HostId = hostId;
            this.PlatformType = platformType;
            this.UseCertificates = useCertificates;
            this.Url = url;
            this.SupportedSignatures = supportedSignatures;
            this.SupportedOrderTypes = supportedOrderTypes;
            this.OrderTypeConfigurations = orderTypeConfigurations;
            this.BankSigningService = bankSigningService;
        }

        /// <summary>
        /// VOP and YCW are moved out of the order types into additionalSupportedOrderTypes, so each key lands in
        /// exactly one of the two maps. Example: {A, VOP, YCW} gives order types {A} and additionalSupportedOrderTypes
        /// {VOP, YCW}.
        /// </summary>
        public IEbicsServer ToEbicsServer()
        {
            // Both Where filters read the same dictionary, and ToDictionary builds new
            // dictionaries, so the returned server never shares SupportedOrderTypes with this
            // object. A null OrderTypeConfigurations yields null, and two configurations with the
            // same OrderType make ToDictionary throw an ArgumentException.
            return new EbicsServer(name: this.Name, ebicsVersion: this.EbicsVersion, hostId: this.HostId, platformType: this.PlatformType, useCertificates: this.UseCertificates, url: this.Url, supportedSignatures: this.SupportedSignatures, supportedOrderTypes: this.SupportedOrderTypes.Where(orderType => orderType.Key != EbicsOrderType.VOP && orderType.Key != EbicsOrderType.YCW).ToDictionary(pair => pair.Key, pair => pair.Value), additionalSupportedOrderTypes: this.SupportedOrderTypes.Where(orderType => orderType.Key == EbicsOrderType.VOP || orderType.Key == EbicsOrderType.YCW).ToDictionary(pair => pair.Key, pair => pair.Value), orderTypeConfigurations: this.OrderTypeConfigurations?.ToDictionary(conf => conf.OrderType, conf => conf), bankSigningService: this.BankSigningService);
        }

        public string Name { get; }
        public string EbicsVersion { get; }
        public string HostId { get; }
        public PlatformType PlatformType { get; }
        public bool UseCertificates { get; }
        public string Url { get; }
        public EbicsSignatureTypes SupportedSignatures { get; }

        public Dictionary<EbicsOrderType, string> SupportedOrderTypes { get; }

        /// <summary>
        /// Kept as a plain sequence here and keyed by OrderType only during conversion.
        /// </summary>
        public IEnumerable<IEbicsOrderTypeConfiguration> OrderTypeConfigurations { get; }

        public IEbicsBankSigningService BankSigningService { get; }
    }
}
