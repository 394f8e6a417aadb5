// Classes for the ISO 20022 camt.054.001.02 schema (bank-to-customer debit/credit notification, 2009 version): only the members this library reads.
namespace Quanotra.Banking.Business.Implementation.Resources.Camt054.V2 {
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Root type for XmlSerializer. Every type here carries the camt.054.001.02 namespace, so a
    /// document whose root is in another namespace is not read as this type.
    /// </summary>
    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    [XmlRoot(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02", IsNullable = false)]
    public class Document {
        /// <summary>
        /// Null when the root holds no such element.
        /// </summary>
        public BankToCustomerDebitCreditNotificationV02 BkToCstmrDbtCdtNtfctn { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class BankToCustomerDebitCreditNotificationV02 {
        public GroupHeader42 GrpHdr { get; set; }
        /// <summary>
        /// XmlElement on the array makes each repeated Ntfctn a direct child with no wrapper
        /// element. The array stays null, not empty, when none occur; the other arrays below work
        /// the same way.
        /// </summary>
        [XmlElement("Ntfctn")]
        public AccountNotification2[] Ntfctn { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class GroupHeader42 {
        public string MsgId { get; set; }
        /// <summary>
        /// Plain DateTime: the creation time must be present to hold a meaningful value.
        /// </summary>
        public DateTime CreDtTm { get; set; }
    }


    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class AccountNotification2 {
        public string Id { get; set; }
        /// <summary>
        /// Nullable, so an absent sequence number reads as null rather than 0.
        /// </summary>
        public decimal? ElctrncSeqNb { get; set; }
        public DateTimePeriodDetails FrToDt { get; set; }
        public CashAccount20 Acct { get; set; }
        [XmlElement("Ntry")]
        public ReportEntry2[] Ntry { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class DateTimePeriodDetails {
        /// <summary>
        /// Both bounds are non-nullable. When the period is missing, FrToDt itself is null on
        /// AccountNotification2.
        /// </summary>
        public DateTime FrDtTm { get; set; }
        public DateTime ToDtTm { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class CashAccount20 {
        /// <summary>
        /// The notified account itself, with its owner and servicing institution.
        /// </summary>
        public AccountIdentification4Choice Id { get; set; }
        public string Ccy { get; set; }
        public string Nm { get; set; }
        public PartyIdentification32 Ownr { get; set; }
        public BranchAndFinancialInstitutionIdentification4 Svcr { get; set; }
    }

    /// <summary>
    /// Shorter account form used for the debtor and creditor accounts of a transaction, without
    /// owner or servicer.
    /// </summary>
    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class CashAccount16 {
        public AccountIdentification4Choice Id { get; set; }
        public string Ccy { get; set; }
        public string Nm { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class AccountIdentification4Choice {
        /// <summary>
        /// The two choices have different types. Item holds a string for IBAN or a
        /// GenericAccountIdentification1 for Othr, so readers test its runtime type.
        /// </summary>
        [XmlElement("IBAN", typeof(string))]
        [XmlElement("Othr", typeof(GenericAccountIdentification1))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class GenericAccountIdentification1 {
        public string Id { get; set; }
    }





    /// <summary>
    /// The enum names equal the XML text; a value other than CRDT or DBIT makes deserialization
    /// fail.
    /// </summary>
    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public enum CreditDebitCode { CRDT, DBIT }

    /// <summary>
    /// Kept out of the schema. It records whether Cd or Prtry was read, and is shared by the
    /// clearing system, purpose and return reason choices.
    /// </summary>
    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02", IncludeInSchema = false)]
    public enum ItemChoiceType { Cd, Prtry }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class ActiveOrHistoricCurrencyAndAmount {
        /// <summary>
        /// With &lt;Amt Ccy="CHF"&gt;123.45&lt;/Amt&gt;, Ccy gets the attribute "CHF" and Value
        /// gets the element text 123.45.
        /// </summary>
        [XmlAttribute]
        public string Ccy { get; set; }
        [XmlText]
        public decimal Value { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class DateAndDateTimeChoice {
        /// <summary>
        /// Both choices are DateTime, so only the element name tells them apart. Dt is read as a
        /// date only and DtTm with its time, and ItemElementName records which one came.
        /// </summary>
        [XmlElement("Dt", typeof(DateTime), DataType = "date")]
        [XmlElement("DtTm", typeof(DateTime))]
        [XmlChoiceIdentifier("ItemElementName")]
        public DateTime Item { get; set; }
        /// <summary>
        /// Set by the serializer through XmlChoiceIdentifier; it is not read or written as an
        /// element of its own.
        /// </summary>
        [XmlIgnore]
        public ItemChoiceType1 ItemElementName { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02", IncludeInSchema = false)]
    public enum ItemChoiceType1 { Dt, DtTm }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class ReportEntry2 {
        public string NtryRef { get; set; }
        public ActiveOrHistoricCurrencyAndAmount Amt { get; set; }
        public CreditDebitCode CdtDbtInd { get; set; }
        /// <summary>
        /// RvslIndSpecified is the serializer's presence flag: it is true when RvslInd was in the
        /// XML, and when it is false RvslInd keeps its default false.
        /// </summary>
        public bool RvslInd { get; set; }
        [XmlIgnore]
        public bool RvslIndSpecified { get; set; }
        /// <summary>
        /// Either date is null when the entry lacks it; otherwise ItemElementName tells whether a
        /// time is included.
        /// </summary>
        public DateAndDateTimeChoice BookgDt { get; set; }
        public DateAndDateTimeChoice ValDt { get; set; }
        public string AcctSvcrRef { get; set; }
        /// <summary>
        /// Domn holds the domain, family and sub-family codes, and Prtry a bank-specific code with
        /// its issuer; either may be null.
        /// </summary>
        public BankTransactionCodeStructure4 BkTxCd { get; set; }
        public AmountAndCurrencyExchange3 AmtDtls { get; set; }
        [XmlElement("Chrgs")]
        public ChargesInformation6[] Chrgs { get; set; }
        /// <summary>
        /// Each entry detail pairs optional batch data with a repeated list of transactions.
        /// </summary>
        [XmlElement("NtryDtls")]
        public EntryDetails1[] NtryDtls { get; set; }
        public string AddtlNtryInf { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class BankTransactionCodeStructure4 {
        public BankTransactionCodeStructure5 Domn { get; set; }
        public ProprietaryBankTransactionCodeStructure1 Prtry { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class BankTransactionCodeStructure5 {
        public string Cd { get; set; }
        public BankTransactionCodeStructure6 Fmly { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class BankTransactionCodeStructure6 {
        public string Cd { get; set; }
        public string SubFmlyCd { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class ProprietaryBankTransactionCodeStructure1 {
        public string Cd { get; set; }
        public string Issr { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class AmountAndCurrencyExchange3 {
        /// <summary>
        /// Instructed, transaction and counter-value amounts, each with an optional currency
        /// exchange.
        /// </summary>
        public AmountAndCurrencyExchangeDetails3 InstdAmt { get; set; }
        public AmountAndCurrencyExchangeDetails3 TxAmt { get; set; }
        public AmountAndCurrencyExchangeDetails3 CntrValAmt { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class AmountAndCurrencyExchangeDetails3 {
        public ActiveOrHistoricCurrencyAndAmount Amt { get; set; }
        public CurrencyExchange5 CcyXchg { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class CurrencyExchange5 {
        public string SrcCcy { get; set; }
        public string TrgtCcy { get; set; }
        /// <summary>
        /// Decimal, not nullable: if the rate element is absent inside CcyXchg, the rate reads as
        /// 0.
        /// </summary>
        public decimal XchgRate { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class ChargesInformation6 {
        public ActiveOrHistoricCurrencyAndAmount TtlChrgsAndTaxAmt { get; set; }
        public ActiveOrHistoricCurrencyAndAmount Amt { get; set; }
        public CreditDebitCode CdtDbtInd { get; set; }
        /// <summary>
        /// Tells whether the charge's direction was given. Without it, CdtDbtInd holds CRDT, the
        /// enum's first value, whatever the XML holds.
        /// </summary>
        [XmlIgnore]
        public bool CdtDbtIndSpecified { get; set; }
    }


    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class EntryDetails1 {
        public BatchInformation2 Btch { get; set; }
        /// <summary>
        /// A transaction repeats its own amounts, codes and charges next to the entry-level ones,
        /// so readers choose which level to trust.
        /// </summary>
        [XmlElement("TxDtls")]
        public EntryTransaction2[] TxDtls { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class BatchInformation2 {
        public string MsgId { get; set; }
        public string PmtInfId { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class EntryTransaction2 {
        /// <summary>
        /// Every reference is optional and kept as raw text.
        /// </summary>
        public TransactionReferences2 Refs { get; set; }
        public AmountAndCurrencyExchange3 AmtDtls { get; set; }
        public BankTransactionCodeStructure4 BkTxCd { get; set; }
        [XmlElement("Chrgs")]
        public ChargesInformation6[] Chrgs { get; set; }
        /// <summary>
        /// The debtor and creditor with their ultimate parties and accounts; any of them may be
        /// null.
        /// </summary>
        public TransactionParty2 RltdPties { get; set; }
        public TransactionAgents2 RltdAgts { get; set; }
        public Purpose2Choice Purp { get; set; }
        /// <summary>
        /// Unstructured lines and structured parts, both repeatable; a creditor reference arrives
        /// through Strd, then CdtrRefInf, then Ref.
        /// </summary>
        public RemittanceInformation5 RmtInf { get; set; }
        public TransactionDates2 RltdDts { get; set; }
        /// <summary>
        /// Return reason, with free text lines in AddtlInf.
        /// </summary>
        public ReturnReasonInformation10 RtrInf { get; set; }
        public string AddtlTxInf { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class TransactionReferences2 {
        public string MsgId { get; set; }
        public string AcctSvcrRef { get; set; }
        public string PmtInfId { get; set; }
        public string InstrId { get; set; }
        public string EndToEndId { get; set; }
        public string TxId { get; set; }
        public string MndtId { get; set; }
        public string ChqNb { get; set; }
        public string ClrSysRef { get; set; }
        public string AcctOwnrTxId { get; set; }
        public string AcctSvcrTxId { get; set; }
        public string MktInfrstrctrTxId { get; set; }
        public string PrcgId { get; set; }
        public ProprietaryReference1 Prtry { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class ProprietaryReference1 {
        public string Tp { get; set; }
        public string Ref { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class TransactionParty2 {
        /// <summary>
        /// Each party has a name and a postal address; accounts use the shorter CashAccount16.
        /// </summary>
        public PartyIdentification32 Dbtr { get; set; }
        public CashAccount16 DbtrAcct { get; set; }
        public PartyIdentification32 UltmtDbtr { get; set; }
        public PartyIdentification32 Cdtr { get; set; }
        public CashAccount16 CdtrAcct { get; set; }
        public PartyIdentification32 UltmtCdtr { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class TransactionAgents2 {
        public BranchAndFinancialInstitutionIdentification4 DbtrAgt { get; set; }
        public BranchAndFinancialInstitutionIdentification4 CdtrAgt { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class PartyIdentification32 {
        public string Nm { get; set; }
        public PostalAddress6 PstlAdr { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class PostalAddress6 {
        public string StrtNm { get; set; }
        public string BldgNb { get; set; }
        public string PstCd { get; set; }
        public string TwnNm { get; set; }
        public string Ctry { get; set; }
        /// <summary>
        /// Repeated free address lines, read alongside or instead of the structured street,
        /// postcode and town fields.
        /// </summary>
        [XmlElement("AdrLine")]
        public string[] AdrLine { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class BranchAndFinancialInstitutionIdentification4 {
        public FinancialInstitutionIdentification7 FinInstnId { get; set; }
        public BranchData2 BrnchId { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class BranchData2 {
        public string Id { get; set; }
        public string Nm { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class FinancialInstitutionIdentification7 {
        public string BIC { get; set; }
        /// <summary>
        /// A clearing member id together with the clearing system it belongs to.
        /// </summary>
        public ClearingSystemMemberIdentification2 ClrSysMmbId { get; set; }
        public string Nm { get; set; }
        public PostalAddress6 PstlAdr { get; set; }
        public GenericFinancialIdentification1 Othr { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class ClearingSystemMemberIdentification2 {
        public ClearingSystemIdentification2Choice ClrSysId { get; set; }
        public string MmbId { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class ClearingSystemIdentification2Choice {
        /// <summary>
        /// Cd and Prtry are both strings, so XmlChoiceIdentifier with ItemElementName is what tells
        /// a code from a proprietary value. The purpose and return reason choices below work the
        /// same way.
        /// </summary>
        [XmlElement("Cd", typeof(string))]
        [XmlElement("Prtry", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class GenericFinancialIdentification1 {
        public string Id { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class Purpose2Choice {
        [XmlElement("Cd", typeof(string))]
        [XmlElement("Prtry", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class RemittanceInformation5 {
        /// <summary>
        /// Each Ustrd element becomes one string, in document order.
        /// </summary>
        [XmlElement("Ustrd")]
        public string[] Ustrd { get; set; }
        [XmlElement("Strd")]
        public StructuredRemittanceInformation7[] Strd { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class StructuredRemittanceInformation7 {
        public CreditorReferenceInformation2 CdtrRefInf { get; set; }
        [XmlElement("AddtlRmtInf")]
        public string[] AddtlRmtInf { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class CreditorReferenceInformation2 {
        public CreditorReferenceType2 Tp { get; set; }
        /// <summary>
        /// The creditor reference text as sent, with no compaction.
        /// </summary>
        public string Ref { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class CreditorReferenceType2 {
        public CreditorReferenceType1Choice CdOrPrtry { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class CreditorReferenceType1Choice {
        /// <summary>
        /// The types differ, so no identifier is needed: a Cd of SCOR reads as
        /// DocumentType3Code.SCOR, and a Prtry reads as a string.
        /// </summary>
        [XmlElement("Cd", typeof(DocumentType3Code))]
        [XmlElement("Prtry", typeof(string))]
        public object Item { get; set; }
    }

    /// <summary>
    /// A code outside these six makes deserialization fail.
    /// </summary>
    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public enum DocumentType3Code { RADM, RPIN, FXDR, DISP, PUOR, SCOR }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class TransactionDates2 {
        /// <summary>
        /// Each date here pairs with a Specified flag. When the flag is false, the DateTime stays
        /// at its default and carries no date from the XML.
        /// </summary>
        public DateTime AccptncDtTm { get; set; }
        [XmlIgnore]
        public bool AccptncDtTmSpecified { get; set; }
        /// <summary>
        /// Read as a date only, without a time part.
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

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class ReturnReasonInformation10 {
        /// <summary>
        /// Rsn carries the reason as a code or a proprietary value, told apart by ItemElementName.
        /// </summary>
        public ReturnReason5Choice Rsn { get; set; }
        [XmlElement("AddtlInf")]
        public string[] AddtlInf { get; set; }
    }

    [XmlType(Namespace = "urn:iso:std:iso:20022:tech:xsd:camt.054.001.02")]
    public class ReturnReason5Choice {
        [XmlElement("Cd", typeof(string))]
        [XmlElement("Prtry", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }
    }
}
