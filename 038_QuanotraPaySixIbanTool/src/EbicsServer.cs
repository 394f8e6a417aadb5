/*
 * Describes one EBICS server and works out, for each supported order type, the message format and
 * release requirement that apply. The constructor null-checks name, host ID and URL and freezes
 * the supported order types into an immutable dictionary. It then merges caller-supplied order
 * type configurations with defaults built from each order type's name. An explicit configuration
 * always wins, and only order types without one get a default. The merged list is sorted by order
 * type, and the instance never changes afterwards.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace Quanotra.Pay.SixIbanTool
{
    public sealed class EbicsServer
    {
        /// <summary>
        /// supportedOrderTypes maps each order type to its name, such as "Z53", and the name, not
        /// the key, drives the default format chosen below. orderTypeConfigurations and
        /// bankSigningService may be null.
        /// </summary>
        public EbicsServer(
            string name,
            string hostId,
            bool useCertificates,
            string url,
            PlatformType platformType,
            EbicsSignatureTypes supportedSignatures,
            Dictionary<EbicsOrderType, string> supportedOrderTypes,
            IEnumerable<EbicsOrderTypeConfiguration> orderTypeConfigurations = null,
            EbicsBankSigningService bankSigningService = null)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            HostId = hostId ?? throw new ArgumentNullException(nameof(hostId));
            UseCertificates = useCertificates;
            Url = url ?? throw new ArgumentNullException(nameof(url));
            PlatformType = platformType;
            SupportedSignatures = supportedSignatures;
            // Unlike name, hostId and url, the dictionary gets no explicit null check. This line
            // must run before the next one, which reads SupportedOrderTypes rather than the
            // parameter.
            SupportedOrderTypes = supportedOrderTypes.ToImmutableDictionary();
            OrderTypeConfigurations = CreateDefaultOrderTypeConfigurations(SupportedOrderTypes, orderTypeConfigurations).ToImmutableList();
            BankSigningService = bankSigningService;
        }

        /// <summary>
        /// Merges explicit configurations with defaults. Example: supported {A: "Z53", B: "XY54",
        /// C: "ABC"} with an explicit configuration for A yields A as given, B with camt.054.001.04
        /// through the suffix rule, and C with an empty format name, all returned in OrderType
        /// order.
        /// </summary>
        private static IEnumerable<EbicsOrderTypeConfiguration> CreateDefaultOrderTypeConfigurations(
            IReadOnlyDictionary<EbicsOrderType, string> supportedOrderTypes,
            IEnumerable<EbicsOrderTypeConfiguration> orderTypeConfigurations)
        {
            // Keyed by order type so each order type ends up with exactly one configuration.
            var configurations = new Dictionary<EbicsOrderType, EbicsOrderTypeConfiguration>();

            if (orderTypeConfigurations != null)
            {
                foreach (var configuration in orderTypeConfigurations)
                {
                    // This uses indexer assignment, not Add, so when two explicit entries share an
                    // order type the later one replaces the earlier instead of throwing. Explicit
                    // entries for order types absent from supportedOrderTypes are kept as well.
                    configurations[configuration.OrderType] = configuration;
                }
            }

            foreach (var pair in supportedOrderTypes)
            {
                var orderType     = pair.Key;
                var orderTypeName = pair.Value;

                // Only order types with no explicit configuration get a default, so a caller can
                // override any mapping below by passing its own configuration.
                if (configurations.ContainsKey(orderType) == false)
                {
                    string pFormatName;
                    EbicsOrderTypeSupport pReleaseSupport;

                    // Exact, case-sensitive match on the name. Every listed case sets release
                    // support to Mandatory.
                    switch (orderTypeName)
                    {
                        case "XE2":
                            (pFormatName, pReleaseSupport) = ("pain.001.001.03.ch.02", EbicsOrderTypeSupport.Mandatory);
                            break;
                        case "YE1":
                            (pFormatName, pReleaseSupport) = ("pain.001.001.03.ch.02", EbicsOrderTypeSupport.Mandatory);
                            break;
                        case "YE5":
                            (pFormatName, pReleaseSupport) = ("pain.001.001.03.ch.02", EbicsOrderTypeSupport.Mandatory);
                            break;
                        case "YE6":
                            (pFormatName, pReleaseSupport) = ("pain.001.001.03.ch.02", EbicsOrderTypeSupport.Mandatory);
                            break;
                        case "YE7":
                            (pFormatName, pReleaseSupport) = ("pain.001.001.03.ch.02", EbicsOrderTypeSupport.Mandatory);
                            break;
                        case "YE8":
                            (pFormatName, pReleaseSupport) = ("pain.001.001.03.ch.02", EbicsOrderTypeSupport.Mandatory);
                            break;

                        // XL3 to XL6 use the ch.03 variant of pain.008, while XE3 and XE4 below
                        // use the chsdd.02 variant.
                        case "XL3":
                            (pFormatName, pReleaseSupport) = ("pain.008.001.02.ch.03", EbicsOrderTypeSupport.Mandatory);
                            break;
                        case "XL4":
                            (pFormatName, pReleaseSupport) = ("pain.008.001.02.ch.03", EbicsOrderTypeSupport.Mandatory);
                            break;
                        case "XL5":
                            (pFormatName, pReleaseSupport) = ("pain.008.001.02.ch.03", EbicsOrderTypeSupport.Mandatory);
                            break;
                        case "XL6":
                            (pFormatName, pReleaseSupport) = ("pain.008.001.02.ch.03", EbicsOrderTypeSupport.Mandatory);
                            break;
                        case "XE3":
                            (pFormatName, pReleaseSupport) = ("pain.008.001.02.chsdd.02", EbicsOrderTypeSupport.Mandatory);
                            break;
                        case "XE4":
                            (pFormatName, pReleaseSupport) = ("pain.008.001.02.chsdd.02", EbicsOrderTypeSupport.Mandatory);
                            break;

                        // Z01 to Z04 all map to pain.002.001.03.ch.02.
                        case "Z01":
                            (pFormatName, pReleaseSupport) = ("pain.002.001.03.ch.02", EbicsOrderTypeSupport.Mandatory);
                            break;
                        case "Z02":
                            (pFormatName, pReleaseSupport) = ("pain.002.001.03.ch.02", EbicsOrderTypeSupport.Mandatory);
                            break;
                        case "Z03":
                            (pFormatName, pReleaseSupport) = ("pain.002.001.03.ch.02", EbicsOrderTypeSupport.Mandatory);
                            break;
                        case "Z04":
                            (pFormatName, pReleaseSupport) = ("pain.002.001.03.ch.02", EbicsOrderTypeSupport.Mandatory);
                            break;

                        // This group maps to camt.052. Names such as ZS5 or ZQ2 would never reach
                        // that format through the suffix rule below, which only looks at the last
                        // two characters.
                        case "Z52":
                            (pFormatName, pReleaseSupport) = ("camt.052.001.04", EbicsOrderTypeSupport.Mandatory);
                            break;
                        case "ZS5":
                            (pFormatName, pReleaseSupport) = ("camt.052.001.04", EbicsOrderTypeSupport.Mandatory);
                            break;
                        case "ZS9":
                            (pFormatName, pReleaseSupport) = ("camt.052.001.04", EbicsOrderTypeSupport.Mandatory);
                            break;
                        case "ZQ2":
                            (pFormatName, pReleaseSupport) = ("camt.052.001.04", EbicsOrderTypeSupport.Mandatory);
                            break;
                        case "ZE2":
                            (pFormatName, pReleaseSupport) = ("camt.052.001.04", EbicsOrderTypeSupport.Mandatory);
                            break;
                        case "ZR2":
                            (pFormatName, pReleaseSupport) = ("camt.052.001.04", EbicsOrderTypeSupport.Mandatory);
                            break;
                        case "ZS6":
                            (pFormatName, pReleaseSupport) = ("camt.052.001.04", EbicsOrderTypeSupport.Mandatory);
                            break;
                        case "ZS7":
                            (pFormatName, pReleaseSupport) = ("camt.052.001.04", EbicsOrderTypeSupport.Mandatory);
                            break;

                        // Z53 is the only explicit camt.053 mapping; other names ending in 53 are
                        // caught by the suffix rule.
                        case "Z53":
                            (pFormatName, pReleaseSupport) = ("camt.053.001.04", EbicsOrderTypeSupport.Mandatory);
                            break;
                        // From here every name maps to camt.054.001.04, including ZS2, ZQR and
                        // others whose suffix is not 54.
                        case "ZS2":
                            (pFormatName, pReleaseSupport) = ("camt.054.001.04", EbicsOrderTypeSupport.Mandatory);
                            break;
                        case "Z54":
                            (pFormatName, pReleaseSupport) = ("camt.054.001.04", EbicsOrderTypeSupport.Mandatory);
                            break;
                        case "ZS8":
                            (pFormatName, pReleaseSupport) = ("camt.054.001.04", EbicsOrderTypeSupport.Mandatory);
                            break;
                        case "ZQR":
                            (pFormatName, pReleaseSupport) = ("camt.054.001.04", EbicsOrderTypeSupport.Mandatory);
                            break;
                        case "ZE1":
                            (pFormatName, pReleaseSupport) = ("camt.054.001.04", EbicsOrderTypeSupport.Mandatory);
                            break;
                        case "ZRF":
                            (pFormatName, pReleaseSupport) = ("camt.054.001.04", EbicsOrderTypeSupport.Mandatory);
                            break;
                        case "ZS3":
                            (pFormatName, pReleaseSupport) = ("camt.054.001.04", EbicsOrderTypeSupport.Mandatory);
                            break;
                        case "ZS4":
                            (pFormatName, pReleaseSupport) = ("camt.054.001.04", EbicsOrderTypeSupport.Mandatory);
                            break;

                        // Unknown names get no format yet. The 0 release support is a placeholder
                        // that the block below always replaces.
                        default:
                            (pFormatName, pReleaseSupport) = (null, 0);
                            break;
                    }

                    // Fallback on the name's ending, compared ordinally: "AB52" gives
                    // camt.052.001.04, "AB53" gives camt.053.001.04 and "AB54" gives
                    // camt.054.001.04.
                    if (pFormatName == null)
                    {
                        if (orderTypeName.EndsWith("52", StringComparison.Ordinal))
                        {
                            pFormatName = "camt.052.001.04";
                        }
                        else if (orderTypeName.EndsWith("53", StringComparison.Ordinal))
                        {
                            pFormatName = "camt.053.001.04";
                        }
                        else if (orderTypeName.EndsWith("54", StringComparison.Ordinal))
                        {
                            pFormatName = "camt.054.001.04";
                        }
                        else
                        {
                            // Any other unknown name gets an empty format name rather than null,
                            // so every configuration built here has a non-null format.
                            pFormatName = "";
                        }

                        // Unknown names are treated as Mandatory, the same as every listed name.
                        pReleaseSupport = EbicsOrderTypeSupport.Mandatory;
                    }

                    // Stored under its order type key, with the name carried inside the
                    // configuration.
                    configurations[orderType] = new EbicsOrderTypeConfiguration(orderType, orderTypeName, pFormatName, pReleaseSupport);
                }
            }

            // Sorted by OrderType with its default comparer, so the resulting order does not
            // depend on input or dictionary order.
            return configurations.Values.OrderBy(x => x.OrderType);
        }

        public string Name { get; }

        public string HostId { get; }

        public bool UseCertificates { get; }

        public string Url { get; }

        /// <summary>
        /// Serialized as the enum member name instead of its number, like SupportedSignatures
        /// below.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public PlatformType PlatformType { get; }

        [JsonConverter(typeof(StringEnumConverter))]
        public EbicsSignatureTypes SupportedSignatures { get; }

        /// <summary>
        /// Null when no signing service was passed.
        /// </summary>
        public EbicsBankSigningService BankSigningService { get; }

        /// <summary>
        /// Immutable snapshot of the constructor argument, so later changes to the caller's
        /// dictionary do not show here.
        /// </summary>
        public IReadOnlyDictionary<EbicsOrderType, string> SupportedOrderTypes { get; }

        /// <summary>
        /// One configuration per order type, merged and sorted once in the constructor.
        /// </summary>
        public IReadOnlyList<EbicsOrderTypeConfiguration> OrderTypeConfigurations { get; }
    }
}
