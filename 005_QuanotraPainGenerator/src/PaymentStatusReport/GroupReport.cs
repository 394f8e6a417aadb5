/*
 * Parses one OrgnlPmtInfAndSts element of a pain.002 status report into an immutable group report.
 * Parse checks the element name, then runs four static helpers that each read one part of the
 * element: the original group id, the status, the status reasons and the per-payment reports. The
 * private constructor, reached only through Parse, copies the sequences into read-only
 * collections.
 */
namespace Quanotra.Pain.Generator.PaymentStatusReport
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Xml.Linq;
    using Common.Support.Extensions;
    using Tools;

    public sealed class GroupReport
    {
        private GroupReport(string groupId, GroupStatus? status, IEnumerable<StatusReason> statusReasons, IEnumerable<PaymentReport> paymentReports)
        {
            this.groupId = groupId;
            this.status = status;
            // ToList runs the lazy Select queries from the helpers, so every nested StatusReason
            // and PaymentReport is parsed, and any parse error thrown, while this report is built.
            this.statusReasons = statusReasons.ToList().AsReadOnly();
            this.paymentReports = paymentReports.ToList().AsReadOnly();
        }

        public string GroupId
        {
            get
            {
                return this.groupId;
            }
        }

        public GroupStatus? Status
        {
            get
            {
                return this.status;
            }
        }

        public ReadOnlyCollection<StatusReason> StatusReasons
        {
            get
            {
                return this.statusReasons;
            }
        }

        public ReadOnlyCollection<PaymentReport> PaymentReports
        {
            get
            {
                return this.paymentReports;
            }
        }

        public static GroupReport Parse(XElement xGroupReport)
        {
            XName xGroupName = XmlPain002.GetName("OrgnlPmtInfAndSts");

            xGroupReport.ThrowIfNull(nameof(xGroupReport));
            // A null element, or one with another name, is rejected before any child is read.
            xGroupReport.ThrowIf(x => x.Name != xGroupName, "Invalid xml group report");

            var paymentReport = new GroupReport(
                GroupReport.ParseGroupId(xGroupReport),
                GroupReport.ParseStatus(xGroupReport),
                GroupReport.ParseStatusReasons(xGroupReport),
                GroupReport.ParsePaymentReports(xGroupReport));

            return paymentReport;
        }

        private static string ParseGroupId(XElement xGroupReport)
        {
            XName xGroupIdName = XmlPain002.GetName("OrgnlPmtInfId");
            return Tools.ExtractValue(xGroupReport, xGroupIdName);
        }

        private static GroupStatus? ParseStatus(XElement xGroupReport)
        {
            XName xGroupStatusName = XmlPain002.GetName("PmtInfSts");
            // The text of the PmtInfSts element is turned into the nullable GroupStatus by
            // EnumParser.
            return EnumParser.ParseGroupStatus(Tools.ExtractValue(xGroupReport, xGroupStatusName));
        }

        private static IEnumerable<StatusReason> ParseStatusReasons(XElement xGroupReport)
        {
            XName xStatusReasonName = XmlPain002.GetName("StsRsnInf");
            // Only direct StsRsnInf children are taken, in document order; none gives an empty
            // collection.
            return xGroupReport.Elements(xStatusReasonName).Select(x => StatusReason.Parse(x));
        }

        private static IEnumerable<PaymentReport> ParsePaymentReports(XElement xGroupReport)
        {
            XName xPaymentName = XmlPain002.GetName("TxInfAndSts");
            // Each direct TxInfAndSts child becomes one PaymentReport, in document order.
            return xGroupReport.Elements(xPaymentName).Select(x => PaymentReport.Parse(x));
        }

        private readonly string groupId;
        private readonly GroupStatus? status;
        private readonly ReadOnlyCollection<StatusReason> statusReasons;
        private readonly ReadOnlyCollection<PaymentReport> paymentReports;
    }
}
