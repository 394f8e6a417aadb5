// Classes for the pain.002.001.03 schema (customer payment status report, Swiss ch.02 namespace): only the members this library reads.
namespace Quanotra.Banking.Business.Implementation.Resources.Pain002.V3 {
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Bound to the Swiss ch.02 namespace, not the plain ISO one. A pain.002 whose root uses any
    /// other namespace does not deserialize with this type.
    /// </summary>
    [XmlType(Namespace = "http://www.six-interbank-clearing.com/de/pain.002.001.03.ch.02.xsd")]
    [XmlRoot(Namespace = "http://www.six-interbank-clearing.com/de/pain.002.001.03.ch.02.xsd", IsNullable = false)]
    public class Document {
        public CustomerPaymentStatusReportV03 CstmrPmtStsRpt { get; set; }
    }

    [XmlType(Namespace = "http://www.six-interbank-clearing.com/de/pain.002.001.03.ch.02.xsd")]
    public class CustomerPaymentStatusReportV03 {
        public OriginalGroupInformation20 OrgnlGrpInfAndSts { get; set; }
        /// <summary>
        /// One item per original payment-information block; null when the report holds only the
        /// group status.
        /// </summary>
        [XmlElement("OrgnlPmtInfAndSts")]
        public OriginalPaymentInformation1[] OrgnlPmtInfAndSts { get; set; }
    }

    [XmlType(Namespace = "http://www.six-interbank-clearing.com/de/pain.002.001.03.ch.02.xsd")]
    public class OriginalGroupInformation20 {
        public string OrgnlMsgId { get; set; }
        public string OrgnlMsgNmId { get; set; }
        public TransactionGroupStatus3Code GrpSts { get; set; }
        /// <summary>
        /// True only when GrpSts was in the XML. Otherwise GrpSts holds ACTC, the enum's first
        /// member, by default.
        /// </summary>
        [XmlIgnore]
        public bool GrpStsSpecified { get; set; }
        [XmlElement("StsRsnInf")]
        public StatusReasonInformation8[] StsRsnInf { get; set; }
    }

    [XmlType(Namespace = "http://www.six-interbank-clearing.com/de/pain.002.001.03.ch.02.xsd")]
    public class OriginalPaymentInformation1 {
        public string OrgnlPmtInfId { get; set; }
        public TransactionGroupStatus3Code PmtInfSts { get; set; }
        /// <summary>
        /// Same rule for the payment-information status: PmtInfSts is meaningful only when
        /// PmtInfStsSpecified is true.
        /// </summary>
        [XmlIgnore]
        public bool PmtInfStsSpecified { get; set; }
        [XmlElement("StsRsnInf")]
        public StatusReasonInformation8[] StsRsnInf { get; set; }
        [XmlElement("TxInfAndSts")]
        public PaymentTransactionInformation25[] TxInfAndSts { get; set; }
    }

    [XmlType(Namespace = "http://www.six-interbank-clearing.com/de/pain.002.001.03.ch.02.xsd")]
    public class PaymentTransactionInformation25 {
        public string OrgnlInstrId { get; set; }
        public string OrgnlEndToEndId { get; set; }
        public TransactionIndividualStatus3Code TxSts { get; set; }
        /// <summary>
        /// TxStsSpecified tells whether TxSts was read. When it is false, TxSts holds ACTC by
        /// default.
        /// </summary>
        [XmlIgnore]
        public bool TxStsSpecified { get; set; }
        [XmlElement("StsRsnInf")]
        public StatusReasonInformation8[] StsRsnInf { get; set; }
        public OriginalTransactionReference13 OrgnlTxRef { get; set; }
    }

    /// <summary>
    /// Status codes for a group or a payment-information block. The element text must match a
    /// member exactly or deserialization fails.
    /// </summary>
    [XmlType(Namespace = "http://www.six-interbank-clearing.com/de/pain.002.001.03.ch.02.xsd")]
    public enum TransactionGroupStatus3Code { ACTC, RCVD, PART, RJCT, PDNG, ACCP, ACSP, ACSC, ACWC }

    /// <summary>
    /// Narrower than TransactionGroupStatus3Code because RCVD and PART are missing. A TxSts
    /// carrying either code makes the whole document fail to deserialize.
    /// </summary>
    [XmlType(Namespace = "http://www.six-interbank-clearing.com/de/pain.002.001.03.ch.02.xsd")]
    public enum TransactionIndividualStatus3Code { ACTC, RJCT, PDNG, ACCP, ACSP, ACSC, ACWC }

    [XmlType(Namespace = "http://www.six-interbank-clearing.com/de/pain.002.001.03.ch.02.xsd")]
    public class StatusReasonInformation8 {
        public StatusReason6Choice Rsn { get; set; }
        [XmlElement("AddtlInf")]
        public string[] AddtlInf { get; set; }
    }

    [XmlType(Namespace = "http://www.six-interbank-clearing.com/de/pain.002.001.03.ch.02.xsd")]
    public class StatusReason6Choice {
        /// <summary>
        /// Both choices are strings, so ItemElementName records whether Item came from Cd or from
        /// Prtry.
        /// </summary>
        [XmlElement("Cd", typeof(string))]
        [XmlElement("Prtry", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }
    }

    /// <summary>
    /// A separate type from the camt.054 ItemChoiceType, declared in this schema's namespace. Its
    /// values name the Cd and Prtry elements.
    /// </summary>
    [XmlType(Namespace = "http://www.six-interbank-clearing.com/de/pain.002.001.03.ch.02.xsd", IncludeInSchema = false)]
    public enum ItemChoiceType { Cd, Prtry }

    [XmlType(Namespace = "http://www.six-interbank-clearing.com/de/pain.002.001.03.ch.02.xsd")]
    public class OriginalTransactionReference13 {
        public AmountType3Choice Amt { get; set; }
        [XmlElement(DataType = "date")]
        public DateTime ReqdExctnDt { get; set; }
        /// <summary>
        /// ReqdExctnDt is parsed as xs:date and is meaningful only when ReqdExctnDtSpecified is
        /// true; otherwise it is DateTime.MinValue.
        /// </summary>
        [XmlIgnore]
        public bool ReqdExctnDtSpecified { get; set; }
        public CashAccount16 DbtrAcct { get; set; }
        public CashAccount16 CdtrAcct { get; set; }
    }

    [XmlType(Namespace = "http://www.six-interbank-clearing.com/de/pain.002.001.03.ch.02.xsd")]
    public class AmountType3Choice {
        /// <summary>
        /// Only the InstdAmt choice is mapped. When the original amount comes in another element,
        /// Item stays null.
        /// </summary>
        [XmlElement("InstdAmt")]
        public ActiveOrHistoricCurrencyAndAmount Item { get; set; }
    }

    [XmlType(Namespace = "http://www.six-interbank-clearing.com/de/pain.002.001.03.ch.02.xsd")]
    public class ActiveOrHistoricCurrencyAndAmount {
        [XmlAttribute]
        public string Ccy { get; set; }
        [XmlText]
        public decimal Value { get; set; }
    }

    [XmlType(Namespace = "http://www.six-interbank-clearing.com/de/pain.002.001.03.ch.02.xsd")]
    public class CashAccount16 {
        public AccountIdentification4Choice Id { get; set; }
    }

    [XmlType(Namespace = "http://www.six-interbank-clearing.com/de/pain.002.001.03.ch.02.xsd")]
    public class AccountIdentification4Choice {
        /// <summary>
        /// Item is a string when the element was IBAN and a GenericAccountIdentification1 when it
        /// was Othr; its runtime type shows which was read.
        /// </summary>
        [XmlElement("IBAN", typeof(string))]
        [XmlElement("Othr", typeof(GenericAccountIdentification1))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = "http://www.six-interbank-clearing.com/de/pain.002.001.03.ch.02.xsd")]
    public class GenericAccountIdentification1 {
        public string Id { get; set; }
    }
}
