// Classes for the ISO 20022 camt.052.001.04 schema (bank-to-customer account report): only the members this library reads.
namespace Quanotra.Banking.Business.Implementation.Resources.Camt052.V4 {
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Root of a camt.052 file. XmlSerializer accepts it only when the root element is Document in
    /// the camt.052.001.04 namespace, so a camt.053 file does not deserialize into this type.
    /// Elements that these classes do not declare are skipped by XmlSerializer, which is what
    /// allows them to carry only the members that are read.
    /// </summary>
    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    [XmlRoot(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04", IsNullable = false)]
    public class Document {
        /// <summary>
        /// The notification parser starts its walk here; a null value gives no transactions for the
        /// file.
        /// </summary>
        public BankToCustomerAccountReportV04 BkToCstmrAcctRpt { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class BankToCustomerAccountReportV04 {
        public GroupHeader58 GrpHdr { get; set; }
        /// <summary>
        /// Without XmlElement, XmlSerializer would expect the array inside a wrapper element. With
        /// it, each Rpt element sits directly under its parent and becomes one array item. The same
        /// holds for every array marked this way below.
        /// </summary>
        [XmlElement("Rpt")]
        public AccountReport16[] Rpt { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class GroupHeader58 {
        public string MsgId { get; set; }
        /// <summary>
        /// Non-nullable, so an absent creation time reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime CreDtTm { get; set; }
        public Pagination MsgPgntn { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class Pagination {
        public string PgNb { get; set; }
        /// <summary>
        /// A missing element leaves this false, the default for bool.
        /// </summary>
        public bool LastPgInd { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class AccountReport16 {
        public string Id { get; set; }
        /// <summary>
        /// Declared nullable, so an absent sequence number stays null instead of reading as 0.
        /// </summary>
        public decimal? ElctrncSeqNb { get; set; }
        public DateTimePeriodDetails FrToDt { get; set; }
        public CashAccount25 Acct { get; set; }
        [XmlElement("Bal")]
        public CashBalance3[] Bal { get; set; }
        /// <summary>
        /// The notification parser goes from these entries to their NtryDtls and then to each
        /// TxDtls.
        /// </summary>
        [XmlElement("Ntry")]
        public ReportEntry4[] Ntry { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class DateTimePeriodDetails {
        public DateTime FrDtTm { get; set; }
        public DateTime ToDtTm { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class CashAccount25 {
        public AccountIdentification4Choice Id { get; set; }
        public string Ccy { get; set; }
        public string Nm { get; set; }
        public PartyIdentification43 Ownr { get; set; }
        public BranchAndFinancialInstitutionIdentification5 Svcr { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class CashAccount24 {
        public AccountIdentification4Choice Id { get; set; }
        public string Ccy { get; set; }
        public string Nm { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class AccountIdentification4Choice {
        /// <summary>
        /// Choice: XmlSerializer stores a string in Item for an IBAN element and a
        /// GenericAccountIdentification1 for Othr, so readers must test the runtime type.
        /// </summary>
        [XmlElement("IBAN", typeof(string))]
        [XmlElement("Othr", typeof(GenericAccountIdentification1))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class GenericAccountIdentification1 {
        public string Id { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class CashBalance3 {
        public BalanceType12 Tp { get; set; }
        public ActiveOrHistoricCurrencyAndAmount Amt { get; set; }
        public CreditDebitCode CdtDbtInd { get; set; }
        public DateAndDateTimeChoice Dt { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class BalanceType12 {
        public BalanceType5Choice CdOrPrtry { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class BalanceType5Choice {
        /// <summary>
        /// A Cd value is parsed into BalanceType12Code while Prtry stays a string. A Cd text
        /// outside the enum makes deserialization fail.
        /// </summary>
        [XmlElement("Cd", typeof(BalanceType12Code))]
        [XmlElement("Prtry", typeof(string))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public enum BalanceType12Code { XPCD, OPAV, ITAV, CLAV, FWAV, CLBD, ITBD, OPBD, PRCD, INFO }

    /// <summary>
    /// Member names must match the XML text exactly. The notification parser treats CRDT as a
    /// credit and any other value as a debit.
    /// </summary>
    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public enum CreditDebitCode { CRDT, DBIT }

    /// <summary>
    /// Kept out of the schema. It only tells the serializer which of two string-typed choice
    /// elements, Cd or Prtry, was read.
    /// </summary>
    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04", IncludeInSchema = false)]
    public enum ItemChoiceType { Cd, Prtry }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class ActiveOrHistoricCurrencyAndAmount {
        /// <summary>
        /// The currency comes from the attribute and the amount from the element text. For example,
        /// an Amt element with Ccy="CHF" and text 100.50 gives Ccy "CHF" and Value 100.50.
        /// </summary>
        [XmlAttribute]
        public string Ccy { get; set; }
        [XmlText]
        public decimal Value { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class DateAndDateTimeChoice {
        /// <summary>
        /// Dt and DtTm both map to DateTime, so the type alone cannot tell them apart. The choice
        /// identifier records in ItemElementName which one was read, and Dt is parsed as a date
        /// with no time part.
        /// </summary>
        [XmlElement("Dt", typeof(DateTime), DataType = "date")]
        [XmlElement("DtTm", typeof(DateTime))]
        [XmlChoiceIdentifier("ItemElementName")]
        public DateTime Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType1 ItemElementName { get; set; }
    }

    /// <summary>
    /// Member names must equal the element names Dt and DtTm, because the choice identifier maps
    /// them by name.
    /// </summary>
    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04", IncludeInSchema = false)]
    public enum ItemChoiceType1 { Dt, DtTm }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class ReportEntry4 {
        public string NtryRef { get; set; }
        public ActiveOrHistoricCurrencyAndAmount Amt { get; set; }
        /// <summary>
        /// Direction of the whole entry, used by the parsers when a transaction does not state its
        /// own.
        /// </summary>
        public CreditDebitCode CdtDbtInd { get; set; }
        public bool RvslInd { get; set; }
        /// <summary>
        /// RvslInd stays false when the element is missing. XmlSerializer sets this flag only when
        /// the element is present, which is the only way to tell an explicit false from an absent
        /// indicator.
        /// </summary>
        [XmlIgnore]
        public bool RvslIndSpecified { get; set; }
        /// <summary>
        /// The entry's booking date becomes the BookingDate of every notification produced from
        /// this entry.
        /// </summary>
        public DateAndDateTimeChoice BookgDt { get; set; }
        public DateAndDateTimeChoice ValDt { get; set; }
        public string AcctSvcrRef { get; set; }
        public BankTransactionCodeStructure4 BkTxCd { get; set; }
        public AmountAndCurrencyExchange3 AmtDtls { get; set; }
        public Charges4 Chrgs { get; set; }
        /// <summary>
        /// Each NtryDtls groups the transactions of one batch, or of one single payment.
        /// </summary>
        [XmlElement("NtryDtls")]
        public EntryDetails3[] NtryDtls { get; set; }
        public string AddtlNtryInf { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class BankTransactionCodeStructure4 {
        public BankTransactionCodeStructure5 Domn { get; set; }
        public ProprietaryBankTransactionCodeStructure1 Prtry { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class BankTransactionCodeStructure5 {
        public string Cd { get; set; }
        public BankTransactionCodeStructure6 Fmly { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class BankTransactionCodeStructure6 {
        public string Cd { get; set; }
        public string SubFmlyCd { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class ProprietaryBankTransactionCodeStructure1 {
        public string Cd { get; set; }
        public string Issr { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class AmountAndCurrencyExchange3 {
        public AmountAndCurrencyExchangeDetails3 InstdAmt { get; set; }
        public AmountAndCurrencyExchangeDetails3 TxAmt { get; set; }
        public AmountAndCurrencyExchangeDetails3 CntrValAmt { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class AmountAndCurrencyExchangeDetails3 {
        public ActiveOrHistoricCurrencyAndAmount Amt { get; set; }
        public CurrencyExchange5 CcyXchg { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class CurrencyExchange5 {
        public string SrcCcy { get; set; }
        public string TrgtCcy { get; set; }
        public decimal XchgRate { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class Charges4 {
        public ActiveOrHistoricCurrencyAndAmount TtlChrgsAndTaxAmt { get; set; }
        [XmlElement("Rcrd")]
        public ChargesRecord2[] Rcrd { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class ChargesRecord2 {
        public ActiveOrHistoricCurrencyAndAmount Amt { get; set; }
        public CreditDebitCode CdtDbtInd { get; set; }
        [XmlIgnore]
        public bool CdtDbtIndSpecified { get; set; }
        public bool ChrgInclInd { get; set; }
        [XmlIgnore]
        public bool ChrgInclIndSpecified { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class EntryDetails3 {
        /// <summary>
        /// When present, its MsgId and PmtInfId replace the transaction's references in the
        /// notification parser, field by field.
        /// </summary>
        public BatchInformation2 Btch { get; set; }
        [XmlElement("TxDtls")]
        public EntryTransaction4[] TxDtls { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class BatchInformation2 {
        public string MsgId { get; set; }
        public string PmtInfId { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class EntryTransaction4 {
        /// <summary>
        /// Transactions without this element are skipped by the notification parser.
        /// </summary>
        public TransactionReferences3 Refs { get; set; }
        public ActiveOrHistoricCurrencyAndAmount Amt { get; set; }
        public CreditDebitCode CdtDbtInd { get; set; }
        /// <summary>
        /// Set only when CdtDbtInd appeared in the file; when it is false, readers fall back to the
        /// entry's indicator instead of the enum default CRDT.
        /// </summary>
        [XmlIgnore]
        public bool CdtDbtIndSpecified { get; set; }
        public AmountAndCurrencyExchange3 AmtDtls { get; set; }
        public BankTransactionCodeStructure4 BkTxCd { get; set; }
        public Charges4 Chrgs { get; set; }
        public TransactionParties3 RltdPties { get; set; }
        public TransactionAgents3 RltdAgts { get; set; }
        public Purpose2Choice Purp { get; set; }
        public RemittanceInformation7 RmtInf { get; set; }
        public TransactionDates2 RltdDts { get; set; }
        public PaymentReturnReason2 RtrInf { get; set; }
        public string AddtlTxInf { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class TransactionReferences3 {
        public string MsgId { get; set; }
        public string AcctSvcrRef { get; set; }
        public string PmtInfId { get; set; }
        public string InstrId { get; set; }
        /// <summary>
        /// Together with MsgId, PmtInfId and InstrId, this is handed to the payment file
        /// definitions to find payment ids.
        /// </summary>
        public string EndToEndId { get; set; }
        public string TxId { get; set; }
        public string MndtId { get; set; }
        public string ChqNb { get; set; }
        public string ClrSysRef { get; set; }
        public string AcctOwnrTxId { get; set; }
        public string AcctSvcrTxId { get; set; }
        public string MktInfrstrctrTxId { get; set; }
        public string PrcgId { get; set; }
        /// <summary>
        /// Repeated Prtry elements appear directly under the references, one array item each.
        /// </summary>
        [XmlElement("Prtry")]
        public ProprietaryReference1[] Prtry { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class ProprietaryReference1 {
        public string Tp { get; set; }
        public string Ref { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class TransactionParties3 {
        public PartyIdentification43 Dbtr { get; set; }
        public CashAccount24 DbtrAcct { get; set; }
        public PartyIdentification43 UltmtDbtr { get; set; }
        public PartyIdentification43 Cdtr { get; set; }
        public CashAccount24 CdtrAcct { get; set; }
        public PartyIdentification43 UltmtCdtr { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class TransactionAgents3 {
        public BranchAndFinancialInstitutionIdentification5 DbtrAgt { get; set; }
        public BranchAndFinancialInstitutionIdentification5 CdtrAgt { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class PartyIdentification43 {
        public string Nm { get; set; }
        public PostalAddress6 PstlAdr { get; set; }
        public Party11Choice Id { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class PostalAddress6 {
        public string StrtNm { get; set; }
        public string BldgNb { get; set; }
        public string PstCd { get; set; }
        public string TwnNm { get; set; }
        public string Ctry { get; set; }
        [XmlElement("AdrLine")]
        public string[] AdrLine { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class BranchAndFinancialInstitutionIdentification5 {
        public FinancialInstitutionIdentification8 FinInstnId { get; set; }
        public BranchData2 BrnchId { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class BranchData2 {
        public string Id { get; set; }
        public string Nm { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class FinancialInstitutionIdentification8 {
        public string BICFI { get; set; }
        public ClearingSystemMemberIdentification2 ClrSysMmbId { get; set; }
        public string Nm { get; set; }
        public PostalAddress6 PstlAdr { get; set; }
        public GenericFinancialIdentification1 Othr { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class ClearingSystemMemberIdentification2 {
        public ClearingSystemIdentification2Choice ClrSysId { get; set; }
        public string MmbId { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class ClearingSystemIdentification2Choice {
        /// <summary>
        /// Both choices are strings, so ItemElementName, typed ItemChoiceType, records whether Cd
        /// or Prtry was read.
        /// </summary>
        [XmlElement("Cd", typeof(string))]
        [XmlElement("Prtry", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class GenericFinancialIdentification1 {
        public string Id { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class Purpose2Choice {
        [XmlElement("Cd", typeof(string))]
        [XmlElement("Prtry", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class RemittanceInformation7 {
        /// <summary>
        /// Unstructured lines and structured blocks may both repeat, and each element is one array
        /// item.
        /// </summary>
        [XmlElement("Ustrd")]
        public string[] Ustrd { get; set; }
        [XmlElement("Strd")]
        public StructuredRemittanceInformation9[] Strd { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class StructuredRemittanceInformation9 {
        public CreditorReferenceInformation2 CdtrRefInf { get; set; }
        [XmlElement("AddtlRmtInf")]
        public string[] AddtlRmtInf { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class CreditorReferenceInformation2 {
        public CreditorReferenceType2 Tp { get; set; }
        public string Ref { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class CreditorReferenceType2 {
        public CreditorReferenceType1Choice CdOrPrtry { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class CreditorReferenceType1Choice {
        /// <summary>
        /// A Cd value is parsed into DocumentType3Code and Prtry is kept as text; an unknown Cd
        /// value makes deserialization fail.
        /// </summary>
        [XmlElement("Cd", typeof(DocumentType3Code))]
        [XmlElement("Prtry", typeof(string))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public enum DocumentType3Code { RADM, RPIN, FXDR, DISP, PUOR, SCOR }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class TransactionDates2 {
        public DateTime AccptncDtTm { get; set; }
        /// <summary>
        /// Each date here has a matching Specified flag, which is true only when the element was
        /// present. Without the flag, an absent date would be indistinguishable from
        /// DateTime.MinValue.
        /// </summary>
        [XmlIgnore]
        public bool AccptncDtTmSpecified { get; set; }
        /// <summary>
        /// Parsed as an xs:date, so only the day is read and the time of day is zero.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime TradActvtyCtrctlSttlmDt { get; set; }
        [XmlIgnore]
        public bool TradActvtyCtrctlSttlmDtSpecified { get; set; }
        [XmlElement(DataType = "date")]
        public DateTime IntrBkSttlmDt { get; set; }
        [XmlIgnore]
        public bool IntrBkSttlmDtSpecified { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class PaymentReturnReason2 {
        public ReturnReason5Choice Rsn { get; set; }
        /// <summary>
        /// Repeated AddtlInf lines appear directly under the return information, one array item
        /// each.
        /// </summary>
        [XmlElement("AddtlInf")]
        public string[] AddtlInf { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class ReturnReason5Choice {
        /// <summary>
        /// As with the clearing system and purpose choices, the reason is always text, and
        /// ItemElementName tells Cd from Prtry.
        /// </summary>
        [XmlElement("Cd", typeof(string))]
        [XmlElement("Prtry", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class DateAndPlaceOfBirth {
        /// <summary>
        /// Date only, so the time of day is zero.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime BirthDt { get; set; }
        public string CityOfBirth { get; set; }
        public string CtryOfBirth { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.052.001.04")]
    public class GenericPersonIdentification1 {
        public string Id { get; set; }
        public string Issr { get; set; }
    }
}
