/*
 * Parses a whole pain.002 customer payment status report document into an immutable message
 * report. Parse lets XmlPain002.Check inspect the document first, then locates CstmrPmtStsRpt
 * under the root and its OrgnlGrpInfAndSts child. The original message id, message type, group
 * status and status reasons are read from OrgnlGrpInfAndSts, while the group reports come from the
 * OrgnlPmtInfAndSts children of CstmrPmtStsRpt, each handled by GroupReport.Parse.
 */
namespace Quanotra.Pain.Generator.PaymentStatusReport
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Xml.Linq;
    using Common.Support.Extensions;
    using Tools;

    public sealed class MessageReport
    {
        private MessageReport(string messageId, MessageType messageType, MessageStatus? status, IEnumerable<StatusReason> statusReasons, IEnumerable<GroupReport> groupReports)
        {
            this.messageId = messageId;
            this.messageType = messageType;
            this.status = status;
            // ToList forces the lazy reason and group queries, so all nested StatusReason and
            // GroupReport parsing, and any exception from it, happens during construction.
            this.statusReasons = statusReasons.ToList().AsReadOnly();
            this.groupReports = groupReports.ToList().AsReadOnly();
        }

        public string MessageId
        {
            get
            {
                return this.messageId;
            }
        }

        public MessageType MessageType
        {
            get
            {
                return this.messageType;
            }
        }

        public MessageStatus? Status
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

        public ReadOnlyCollection<GroupReport> GroupReports
        {
            get
            {
                return this.groupReports;
            }
        }

        public static MessageReport Parse(XDocument xMessageReportDocument)
        {
            // Runs before any element lookup, so the document is checked before the root is
            // walked.
            XmlPain002.Check(xMessageReportDocument);

            XName xMessageReportDataName = XmlPain002.GetName("CstmrPmtStsRpt");
            XName xGrpSts = XmlPain002.GetName("OrgnlGrpInfAndSts");
            var xMessageReportData = xMessageReportDocument.Root.Element(xMessageReportDataName);
            // Only the first OrgnlGrpInfAndSts element is used.
            var xMessageGroupReport = xMessageReportData.Element(xGrpSts);

            // Four parts are read from the OrgnlGrpInfAndSts element, but the groups are read from
            // CstmrPmtStsRpt itself, because the OrgnlPmtInfAndSts elements are looked up beside
            // OrgnlGrpInfAndSts rather than inside it.
            var messageReport = new MessageReport(
                MessageReport.ParseMessageId(xMessageGroupReport),
                MessageReport.ParseMessageType(xMessageGroupReport),
                MessageReport.ParseStatus(xMessageGroupReport),
                MessageReport.ParseStatusReasons(xMessageGroupReport),
                MessageReport.ParseGroupReports(xMessageReportData));

            return messageReport;
        }

        /// <summary>
        /// Despite the parameter name, this and the next three helpers receive the
        /// OrgnlGrpInfAndSts element, not CstmrPmtStsRpt.
        /// </summary>
        private static string ParseMessageId(XElement xMessageReportData)
        {
            XName xMessageIdName = XmlPain002.GetName("OrgnlMsgId");
            return Tools.ExtractValue(xMessageReportData, xMessageIdName);
        }

        private static MessageType ParseMessageType(XElement xMessageReportData)
        {
            XName xMessageTypeName = XmlPain002.GetName("OrgnlMsgNmId");
            // The OrgnlMsgNmId text is mapped to MessageType by EnumParser; unlike the status, the
            // result is not nullable.
            return EnumParser.ParseMessageType(Tools.ExtractValue(xMessageReportData, xMessageTypeName));
        }

        private static MessageStatus? ParseStatus(XElement xMessageReportData)
        {
            XName xMessageStatusName = XmlPain002.GetName("GrpSts");
            return EnumParser.ParseMessageStatus(Tools.ExtractValue(xMessageReportData, xMessageStatusName));
        }

        private static IEnumerable<StatusReason> ParseStatusReasons(XElement xMessageReportData)
        {
            XName xStatusReasonName = XmlPain002.GetName("StsRsnInf");
            return xMessageReportData.Elements(xStatusReasonName).Select(x => StatusReason.Parse(x));
        }

        private static IEnumerable<GroupReport> ParseGroupReports(XElement xMessageReport)
        {
            XName xGroupName = XmlPain002.GetName("OrgnlPmtInfAndSts");
            // Each direct OrgnlPmtInfAndSts child becomes one GroupReport, in document order; none
            // gives an empty list.
            return xMessageReport.Elements(xGroupName).Select(x => GroupReport.Parse(x));
        }

        private readonly string messageId;
        private readonly MessageType messageType;
        private readonly MessageStatus? status;
        private readonly ReadOnlyCollection<StatusReason> statusReasons;
        private readonly ReadOnlyCollection<GroupReport> groupReports;
    }
}
