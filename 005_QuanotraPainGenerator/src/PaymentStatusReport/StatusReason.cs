/*
 * Parses one StsRsnInf element of a pain.002 report into an immutable reason: a reason code, an
 * originator name and any number of additional information lines. Parse checks the element name
 * and hands the element to three static helpers, whose results the private constructor stores.
 */
namespace Quanotra.Pain.Generator.PaymentStatusReport
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Xml.Linq;
    using Common.Support.Extensions;
    using Tools;

    public sealed class StatusReason
    {
        private StatusReason(string reasonCode, string originator, IEnumerable<string> additionalInformations)
        {
            this.reasonCode = reasonCode;
            this.originator = originator;
            // ToList copies the lazily selected AddtlInf texts once, so the collection no longer
            // depends on the XML element.
            this.additionalInformations = additionalInformations.ToList().AsReadOnly();
        }

        public string ReasonCode
        {
            get
            {
                return this.reasonCode;
            }
        }

        public string Originator
        {
            get
            {
                return this.originator;
            }
        }

        public ReadOnlyCollection<string> AdditionalInformations
        {
            get
            {
                return this.additionalInformations;
            }
        }

        public static StatusReason Parse(XElement xStatusReason)
        {
            var xStatusReasonName = XmlPain002.GetName("StsRsnInf");

            xStatusReason.ThrowIfNull(nameof(xStatusReason));
            // Rejects null or a differently named element before any child is read.
            xStatusReason.ThrowIf(x => x.Name != xStatusReasonName, "Invalid xml status reason");

            var reason = new StatusReason(
                StatusReason.ParseReasonCode(xStatusReason),
                StatusReason.ParseOriginator(xStatusReason),
                StatusReason.ParseAdditionalInformations(xStatusReason));

            return reason;
        }

        private static string ParseReasonCode(XElement xStatusReason)
        {
            var xRsn = XmlPain002.GetName("Rsn");
            var xCd = XmlPain002.GetName("Cd");
            var xPrtry = XmlPain002.GetName("Prtry");

            // The code is looked up under Rsn with the Cd and Prtry names; how these names combine
            // is decided by Tools.ExtractValue.
            return Tools.ExtractValue(xStatusReason, xRsn, xCd, xPrtry);
        }

        private static string ParseOriginator(XElement xStatusReason)
        {
            var xOrgtr = XmlPain002.GetName("Orgtr");
            var xNm = XmlPain002.GetName("Nm");

            // The originator is read through the Orgtr and Nm names.
            return Tools.ExtractValue(xStatusReason, xOrgtr, xNm);
        }

        private static IEnumerable<string> ParseAdditionalInformations(XElement xStatusReason)
        {
            var xAddtInf = XmlPain002.GetName("AddtlInf");
            // Each direct AddtlInf child adds its text content, in document order; none gives an
            // empty list.
            return xStatusReason.Elements(xAddtInf).Select(x => x.Value);
        }

        private readonly string reasonCode;
        private readonly string originator;
        private readonly ReadOnlyCollection<string> additionalInformations
;
    }
}
