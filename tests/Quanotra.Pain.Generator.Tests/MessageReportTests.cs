/*
 * Parses a pain.002 status report held in a constant and checks how the group, block and
 * transaction statuses and their reasons are mapped. Two altered copies of the same report must
 * fail schema validation.
 */
using System.Linq;
using System.Xml.Linq;
using System.Xml.Schema;
using Quanotra.Pain.Generator.PaymentStatusReport;
using Xunit;

namespace Quanotra.Pain.Generator.Tests
{
    public class MessageReportTests
    {
        /// <summary>
        /// The report covers block MSG1.1 with two transactions. The first is accepted with changes
        /// and has a proprietary reason. The second is rejected with a coded reason, an originator,
        /// two lines of additional information and no end-to-end id.
        /// </summary>
        const string Report = @"<Document xmlns=""http://www.six-interbank-clearing.com/de/pain.002.001.03.ch.02.xsd"">
  <CstmrPmtStsRpt>
    <GrpHdr><MsgId>R1</MsgId><CreDtTm>2026-01-05T10:00:00</CreDtTm></GrpHdr>
    <OrgnlGrpInfAndSts><OrgnlMsgId>MSG1</OrgnlMsgId><OrgnlMsgNmId>pain.001.001.03.ch.02</OrgnlMsgNmId><GrpSts>PART</GrpSts></OrgnlGrpInfAndSts>
    <OrgnlPmtInfAndSts>
      <OrgnlPmtInfId>MSG1.1</OrgnlPmtInfId><PmtInfSts>PART</PmtInfSts>
      <TxInfAndSts><OrgnlInstrId>INSTRID-1-1</OrgnlInstrId><OrgnlEndToEndId>E2E-1</OrgnlEndToEndId><TxSts>ACWC</TxSts>
        <StsRsnInf><Rsn><Prtry>D01</Prtry></Rsn></StsRsnInf></TxInfAndSts>
      <TxInfAndSts><OrgnlInstrId>INSTRID-1-2</OrgnlInstrId><TxSts>RJCT</TxSts>
        <StsRsnInf><Orgtr><Nm>Bank</Nm></Orgtr><Rsn><Cd>AC01</Cd></Rsn><AddtlInf>Wrong account</AddtlInf><AddtlInf>number</AddtlInf></StsRsnInf></TxInfAndSts>
    </OrgnlPmtInfAndSts>
  </CstmrPmtStsRpt>
</Document>";

        [Fact]
        public void ParsesStatusesAndReasons()
        {
            var report = MessageReport.Parse(XDocument.Parse(Report));

            Assert.Equal("MSG1", report.MessageId);
            // The original message name pain.001.001.03.ch.02 maps to Pain0010103, and PART maps
            // to PartiallyAccepted at both message and block level.
            Assert.Equal(MessageType.Pain0010103, report.MessageType);
            Assert.Equal(MessageStatus.PartiallyAccepted, report.Status);
            var group = report.GroupReports.Single();
            Assert.Equal("MSG1.1", group.GroupId);
            Assert.Equal(GroupStatus.PartiallyAccepted, group.Status);
            Assert.Equal(PaymentStatus.AcceptedWithChanges, group.PaymentReports[0].Status);
            Assert.Equal("D01", group.PaymentReports[0].StatusReasons.Single().ReasonCode);
            var rejected = group.PaymentReports[1];
            Assert.Equal(PaymentStatus.Rejected, rejected.Status);
            Assert.Null(rejected.EndToEndId);
            var reason = rejected.StatusReasons.Single();
            Assert.Equal("AC01", reason.ReasonCode);
            Assert.Equal("Bank", reason.Originator);
            // Each AddtlInf element stays a separate entry, in document order.
            Assert.Equal(new[] { "Wrong account", "number" }, reason.AdditionalInformations);
        }

        [Fact]
        public void RejectsDocumentsOutsideTheSchema()
        {
            // Changing only the namespace version, or using an unknown group status, makes Parse
            // throw XmlSchemaValidationException rather than return a report.
            Assert.Throws<XmlSchemaValidationException>(() => MessageReport.Parse(XDocument.Parse(Report.Replace("pain.002.001.03.ch.02", "pain.002.001.03.ch.01"))));
            Assert.Throws<XmlSchemaValidationException>(() => MessageReport.Parse(XDocument.Parse(Report.Replace("<GrpSts>PART</GrpSts>", "<GrpSts>XXXX</GrpSts>"))));
        }
    }
}
