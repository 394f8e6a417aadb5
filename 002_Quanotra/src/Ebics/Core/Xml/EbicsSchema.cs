using System;
using System.Xml.Serialization;
using Quanotra.Ebics.Core.Interfaces.Xsd;
#if H003
namespace Quanotra.Ebics.V24.Core.Xml
#else
namespace Quanotra.Ebics.Core.Xml
#endif
{
    // EBICS H004 (2.5) types, compiled again with H003 defined as the H003 (2.4) types of 052.
    // Only the members the client uses, with the standard's element names.

    internal static class EbicsNs
    {
#if H003
        public const string Value = Ns.H003;
#else
        public const string Value = Ns.H004;
#endif
    }

    [XmlRoot("ebicsRequest", Namespace = EbicsNs.Value)]
    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class ebicsRequest
    {
        public ebicsRequestHeader header;
        public SignatureType AuthSignature;
        public ebicsRequestBody body;
        [XmlAttribute]
        public string Version;
        [XmlAttribute]
        public string Revision;
    }

    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class ebicsRequestHeader
    {
        public StaticHeaderType @static;
        public MutableHeaderType mutable;
        [XmlAttribute]
        public bool authenticate;
    }

    public enum ItemsChoiceType3
    {
        Nonce, Timestamp, PartnerID, UserID, Product, OrderDetails, BankPubKeyDigests, SecurityMedium, NumSegments, TransactionID,
    }

    [XmlType(Namespace = EbicsNs.Value)]
    public class StaticHeaderType
    {
        public string HostID;
        [XmlElement("Nonce", typeof(byte[]), DataType = "hexBinary")]
        [XmlElement("Timestamp", typeof(DateTime))]
        [XmlElement("PartnerID", typeof(string))]
        [XmlElement("UserID", typeof(string))]
        [XmlElement("Product", typeof(StaticHeaderTypeProduct))]
        [XmlElement("OrderDetails", typeof(StaticHeaderOrderDetailsType))]
        [XmlElement("BankPubKeyDigests", typeof(StaticHeaderTypeBankPubKeyDigests))]
        [XmlElement("SecurityMedium", typeof(string))]
        [XmlElement("NumSegments", typeof(string), DataType = "nonNegativeInteger")]
        [XmlElement("TransactionID", typeof(byte[]), DataType = "hexBinary")]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items;
        [XmlElement("ItemsElementName")]
        [XmlIgnore]
        public ItemsChoiceType3[] ItemsElementName;
    }

    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class StaticHeaderTypeProduct
    {
        [XmlAttribute(DataType = "language")]
        public string Language;
        [XmlText]
        public string Value;
    }

    [XmlType(Namespace = EbicsNs.Value)]
    public class StaticHeaderOrderDetailsType
    {
        public StaticHeaderOrderDetailsTypeOrderType OrderType;
        public string OrderID;
        public OrderAttributeType OrderAttribute;
        [XmlElement("FDLOrderParams", typeof(FDLOrderParamsType))]
        [XmlElement("FULOrderParams", typeof(FULOrderParamsType))]
        [XmlElement("StandardOrderParams", typeof(StandardOrderParamsType))]
        public object Item;
    }

    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class StaticHeaderOrderDetailsTypeOrderType
    {
        [XmlText]
        public string Value;
    }

    [XmlType(Namespace = EbicsNs.Value)]
    public enum OrderAttributeType
    {
        DZNNN, DZHNN, UZHNN, OZHNN,
    }

    [XmlType(Namespace = EbicsNs.Value)]
    public class StandardOrderParamsType
    {
    }

    [XmlType(Namespace = EbicsNs.Value)]
    public class FDLOrderParamsType
    {
        public FDLOrderParamsTypeDateRange DateRange;
        [XmlElement("Parameter")]
        public Parameter[] Parameter;
        public FileFormatType FileFormat;
    }

    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class FDLOrderParamsTypeDateRange
    {
        [XmlElement(DataType = "date")]
        public DateTime Start;
        [XmlElement(DataType = "date")]
        public DateTime End;
    }

    [XmlType(Namespace = EbicsNs.Value)]
    public class FULOrderParamsType
    {
        [XmlElement("Parameter")]
        public Parameter[] Parameter;
        public FileFormatType FileFormat;
    }

    [XmlType(Namespace = EbicsNs.Value)]
    public class FileFormatType
    {
        [XmlAttribute(DataType = "token")]
        public string CountryCode;
        [XmlText(DataType = "token")]
        public string Value;
    }

    [XmlType(Namespace = EbicsNs.Value)]
    public class Parameter
    {
        public string Name;
        public ParameterValue Value;
    }

    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class ParameterValue
    {
        [XmlAttribute(DataType = "NCName")]
        public string Type;
        [XmlText]
        public string Value;
    }

    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class StaticHeaderTypeBankPubKeyDigests
    {
        public StaticHeaderTypeBankPubKeyDigestsAuthentication Authentication;
        public StaticHeaderTypeBankPubKeyDigestsEncryption Encryption;
    }

    [XmlType(Namespace = EbicsNs.Value)]
    public class PubKeyDigestType
    {
        [XmlAttribute]
        public string Version;
        [XmlAttribute(DataType = "anyURI")]
        public string Algorithm;
        [XmlText(DataType = "base64Binary")]
        public byte[] Value;
    }

    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class StaticHeaderTypeBankPubKeyDigestsAuthentication : PubKeyDigestType
    {
    }

    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class StaticHeaderTypeBankPubKeyDigestsEncryption : PubKeyDigestType
    {
    }

    [XmlType(Namespace = EbicsNs.Value)]
    public enum TransactionPhaseType
    {
        Initialisation, Transfer, Receipt,
    }

    [XmlType(Namespace = EbicsNs.Value)]
    public class MutableHeaderType
    {
        public TransactionPhaseType TransactionPhase;
        public MutableHeaderTypeSegmentNumber SegmentNumber;
    }

    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class MutableHeaderTypeSegmentNumber
    {
        [XmlAttribute]
        public bool lastSegment;
        [XmlText(DataType = "positiveInteger")]
        public string Value;
    }

    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class ebicsRequestBody
    {
        [XmlElement("DataTransfer", typeof(DataTransferRequestType))]
        [XmlElement("TransferReceipt", typeof(ebicsRequestBodyTransferReceipt))]
        public object[] Items;
    }

    [XmlType(Namespace = EbicsNs.Value)]
    public class TransferReceiptRequestType
    {
        public string ReceiptCode;
    }

    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class ebicsRequestBodyTransferReceipt : TransferReceiptRequestType
    {
        [XmlAttribute]
        public bool authenticate;
    }

    [XmlType(Namespace = EbicsNs.Value)]
    public class DataTransferRequestType
    {
        [XmlElement("DataEncryptionInfo", typeof(DataTransferRequestTypeDataEncryptionInfo))]
        [XmlElement("SignatureData", typeof(DataTransferRequestTypeSignatureData))]
        [XmlElement("OrderData", typeof(DataTransferRequestTypeOrderData))]
        public object[] Items;
    }

    [XmlType(Namespace = EbicsNs.Value)]
    public class DataEncryptionInfoType
    {
        public DataEncryptionInfoTypeEncryptionPubKeyDigest EncryptionPubKeyDigest;
        [XmlElement(DataType = "base64Binary")]
        public byte[] TransactionKey;
        [XmlAttribute]
        public bool authenticate;
    }

    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class DataTransferRequestTypeDataEncryptionInfo : DataEncryptionInfoType
    {
    }

    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class DataEncryptionInfoTypeEncryptionPubKeyDigest : PubKeyDigestType
    {
    }

    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class DataTransferRequestTypeSignatureData
    {
        [XmlAttribute]
        public bool authenticate;
        [XmlText(DataType = "base64Binary")]
        public byte[] Value;
    }

    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class DataTransferRequestTypeOrderData
    {
        [XmlText(DataType = "base64Binary")]
        public byte[] Value;
    }

    [XmlRoot("ebicsResponse", Namespace = EbicsNs.Value)]
    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class ebicsResponse
    {
        public ebicsResponseHeader header;
        public SignatureType AuthSignature;
        public ebicsResponseBody body;
        [XmlAttribute]
        public string Version;
        [XmlAttribute]
        public string Revision;
    }

    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class ebicsResponseHeader
    {
        public ResponseStaticHeaderType @static;
        public ResponseMutableHeaderType mutable;
        [XmlAttribute]
        public bool authenticate;
    }

    [XmlType(Namespace = EbicsNs.Value)]
    public class ResponseStaticHeaderType
    {
        [XmlElement(DataType = "hexBinary")]
        public byte[] TransactionID;
        [XmlElement(DataType = "nonNegativeInteger")]
        public string NumSegments;
    }

    [XmlType(Namespace = EbicsNs.Value)]
    public class ResponseMutableHeaderType
    {
        public TransactionPhaseType TransactionPhase;
        public MutableHeaderTypeSegmentNumber SegmentNumber;
        public string OrderID;
        public string ReturnCode;
        public string ReportText;
    }

    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class ebicsResponseBody
    {
        public DataTransferResponseType DataTransfer;
        public ResponseReturnCode ReturnCode;
    }

    [XmlType(Namespace = EbicsNs.Value)]
    public class DataTransferResponseType
    {
        public DataEncryptionInfoType DataEncryptionInfo;
        public DataTransferRequestTypeOrderData OrderData;
    }

    [XmlType(Namespace = EbicsNs.Value)]
    public class ResponseReturnCode
    {
        [XmlAttribute]
        public bool authenticate;
        [XmlText]
        public string Value;
    }

    [XmlRoot("ebicsKeyManagementResponse", Namespace = EbicsNs.Value)]
    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class ebicsKeyManagementResponse
    {
        public ebicsKeyManagementResponseHeader header;
        public ebicsResponseBody body;
        [XmlAttribute]
        public string Version;
        [XmlAttribute]
        public string Revision;
    }

    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class ebicsKeyManagementResponseHeader
    {
        public EmptyMutableHeaderType @static;
        public ResponseMutableHeaderType mutable;
        [XmlAttribute]
        public bool authenticate;
    }

    [XmlRoot("ebicsUnsecuredRequest", Namespace = EbicsNs.Value)]
    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class ebicsUnsecuredRequest
    {
        public ebicsUnsecuredRequestHeader header;
        public ebicsUnsecuredRequestBody body;
        [XmlAttribute]
        public string Version;
        [XmlAttribute]
        public int Revision;
    }

    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class ebicsUnsecuredRequestHeader
    {
        public UnsecuredRequestStaticHeaderType @static;
        public EmptyMutableHeaderType mutable;
        [XmlAttribute]
        public bool authenticate;
    }

    [XmlType(Namespace = EbicsNs.Value)]
    public class UnsecuredRequestStaticHeaderType
    {
        public string HostID;
        public string PartnerID;
        public string UserID;
        public ProductElementType Product;
        public OrderDetailsType OrderDetails;
        public string SecurityMedium;
    }

    [XmlType(Namespace = EbicsNs.Value)]
    public class ProductElementType
    {
        [XmlAttribute(DataType = "language")]
        public string Language;
        [XmlText]
        public string Value;
    }

    [XmlType(Namespace = EbicsNs.Value)]
    public class OrderDetailsType
    {
        public string OrderType;
        public string OrderID;
        public OrderAttributeType OrderAttribute;
    }

    [XmlType(Namespace = EbicsNs.Value)]
    public class EmptyMutableHeaderType
    {
    }

    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class ebicsUnsecuredRequestBody
    {
        public ebicsUnsecuredRequestBodyDataTransfer DataTransfer;
    }

    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class ebicsUnsecuredRequestBodyDataTransfer
    {
        public ebicsUnsecuredRequestBodyDataTransferOrderData OrderData;
    }

    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class ebicsUnsecuredRequestBodyDataTransferOrderData
    {
        [XmlText(DataType = "base64Binary")]
        public byte[] Value;
    }

    [XmlRoot("ebicsNoPubKeyDigestsRequest", Namespace = EbicsNs.Value)]
    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class ebicsNoPubKeyDigestsRequest
    {
        public ebicsNoPubKeyDigestsRequestHeader header;
        public SignatureType AuthSignature;
        public ebicsNoPubKeyDigestsRequestBody body;
        [XmlAttribute]
        public string Version;
        [XmlAttribute]
        public string Revision;
    }

    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class ebicsNoPubKeyDigestsRequestHeader
    {
        public NoPubKeyDigestsRequestStaticHeaderType @static;
        public EmptyMutableHeaderType mutable;
        [XmlAttribute]
        public bool authenticate;
    }

    [XmlType(Namespace = EbicsNs.Value)]
    public class NoPubKeyDigestsRequestStaticHeaderType
    {
        public string HostID;
        [XmlElement(DataType = "hexBinary")]
        public byte[] Nonce;
        public DateTime Timestamp;
        [XmlIgnore]
        public bool TimestampSpecified;
        public string PartnerID;
        public string UserID;
        public ProductElementType Product;
        public OrderDetailsType OrderDetails;
        public string SecurityMedium;
    }

    [XmlType(AnonymousType = true, Namespace = EbicsNs.Value)]
    public class ebicsNoPubKeyDigestsRequestBody
    {
    }

    [XmlType(Namespace = EbicsNs.Value)]
    public class PubKeyValueType
    {
        [XmlElement(Namespace = Ns.DSig)]
        public RSAKeyValueType RSAKeyValue;
        public DateTime TimeStamp;
        [XmlIgnore]
        public bool TimeStampSpecified;
    }

    [XmlType(Namespace = EbicsNs.Value)]
    public class PubKeyInfoType
    {
        [XmlElement(Namespace = Ns.DSig)]
        public X509DataType X509Data;
        public PubKeyValueType PubKeyValue;
    }

    [XmlType(Namespace = EbicsNs.Value)]
    public class AuthenticationPubKeyInfoType : PubKeyInfoType
    {
        public string AuthenticationVersion;
    }

    [XmlType(Namespace = EbicsNs.Value)]
    public class EncryptionPubKeyInfoType : PubKeyInfoType
    {
        public string EncryptionVersion;
    }

    [XmlRoot("HIARequestOrderData", Namespace = EbicsNs.Value)]
    [XmlType(Namespace = EbicsNs.Value)]
    public class HIARequestOrderDataType
    {
        public AuthenticationPubKeyInfoType AuthenticationPubKeyInfo;
        public EncryptionPubKeyInfoType EncryptionPubKeyInfo;
        public string PartnerID;
        public string UserID;
    }

    [XmlRoot("HPBResponseOrderData", Namespace = EbicsNs.Value)]
    [XmlType(Namespace = EbicsNs.Value)]
    public class HPBResponseOrderDataType
    {
        public AuthenticationPubKeyInfoType AuthenticationPubKeyInfo;
        public EncryptionPubKeyInfoType EncryptionPubKeyInfo;
        public string HostID;
    }

    [XmlType(Namespace = Ns.S001)]
    public class SignaturePubKeyInfoType
    {
        [XmlElement(Namespace = Ns.DSig)]
        public X509DataType X509Data;
        public PubKeyValueType PubKeyValue;
        public string SignatureVersion;
    }

    [XmlRoot("SignaturePubKeyOrderData", Namespace = Ns.S001)]
    [XmlType(Namespace = Ns.S001)]
    public class SignaturePubKeyOrderDataType
    {
        public SignaturePubKeyInfoType SignaturePubKeyInfo;
        public string PartnerID;
        public string UserID;
    }

    [XmlRoot("UserSignatureData", Namespace = Ns.S001)]
    [XmlType(Namespace = Ns.S001)]
    public class UserSignatureDataSigBookType
    {
        [XmlElement("OrderSignatureData")]
        public OrderSignatureDataType[] Items;
    }

    [XmlType(Namespace = Ns.S001)]
    public class OrderSignatureDataType
    {
        public string SignatureVersion;
        [XmlElement(DataType = "base64Binary")]
        public byte[] SignatureValue;
        public string PartnerID;
        public string UserID;
    }
}
