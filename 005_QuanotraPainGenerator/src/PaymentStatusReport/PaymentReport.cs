/*
 * Reads one TxInfAndSts element of a pain.002 status report into a read-only object: the original
 * instruction and end-to-end ids, the transaction status and its reasons. Parse checks the
 * element, pulls out each value and hands everything to the private constructor.
 */
namespace Quanotra.Pain.Generator.PaymentStatusReport
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Xml.Linq;
    using Common.Support.Extensions;
    using Tools;

    /// <summary>
    /// Immutable view of one payment (transaction) in a status report, built only through Parse.
    /// </summary>
    public sealed class PaymentReport
    {
        private PaymentReport(string instructionId, string endToEndId, PaymentStatus? status, IEnumerable<StatusReason> statusReasons)
        {
            this.instructionId = instructionId;
            this.endToEndId = endToEndId;
            this.status = status;
            // ToList runs the lazy Select at once, so every StatusReason.Parse call happens here,
            // and any failure surfaces while the report is being built.
            this.statusReasons = statusReasons.ToList().AsReadOnly();
        }

        public string InstructionId
        {
            get
            {
                return this.instructionId;
            }
        }

        public string EndToEndId
        {
            get
            {
                return this.endToEndId;
            }
        }

        public PaymentStatus? Status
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

        public static PaymentReport Parse(XElement xPaymentReport)
        {
            XName xPaymentName = XmlPain002.GetName("TxInfAndSts");

            // A null throws ArgumentNullException. The name check compares the full XName,
            // namespace included, so a TxInfAndSts from another namespace throws
            // ArgumentException.
            xPaymentReport.ThrowIfNull(nameof(xPaymentReport));
            xPaymentReport.ThrowIf(x => x.Name != xPaymentName, "Invalid xml payment report");

            // Status maps only ACWC and RJCT; any other code leaves Status null. Only direct
            // StsRsnInf children are read, and with none, StatusReasons is empty.
            return new PaymentReport(
                Tools.ExtractValue(xPaymentReport, XmlPain002.GetName("OrgnlInstrId")),
                Tools.ExtractValue(xPaymentReport, XmlPain002.GetName("OrgnlEndToEndId")),
                EnumParser.ParsePaymentStatus(Tools.ExtractValue(xPaymentReport, XmlPain002.GetName("TxSts"))),
                xPaymentReport.Elements(XmlPain002.GetName("StsRsnInf")).Select(x => StatusReason.Parse(x)));
        }

        private readonly string instructionId;
        private readonly string endToEndId;
        private readonly PaymentStatus? status;
        private readonly ReadOnlyCollection<StatusReason> statusReasons;
    }
}
