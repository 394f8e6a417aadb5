using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Quanotra.Ebics.Core;
using Quanotra.Ebics.Core.Exceptions;
using Quanotra.Ebics.Core.Helpers;
using Quanotra.Ebics.Core.Interfaces;
using Quanotra.Ebics.Core.Interfaces.Xsd;
// Request and response elements that both protocol versions share: compiled into 002 for
// H004 (EBICS 2.5) and into 052, with H003 defined, for H003 (EBICS 2.4).
#if H003
namespace Quanotra.Ebics.V24.Core.Xml.Sig
{
    using Quanotra.Ebics.V24.Core.Xml;
#else
namespace Quanotra.Ebics.Core.Xml
{
#endif

    /// <summary>
    /// X002 authentication signature (XML-DSig, RSA-SHA256) over the elements marked
    /// authenticate="true".
    /// </summary>
    public class SignedInfo
    {
        private readonly IEbicsCoreSession session;
        private readonly byte[] digest;

        public SignedInfo(IEbicsCoreSession session, byte[] digest)
        {
            this.session = session;
            this.digest = digest;
        }

        public void Build()
        {
            var transforms = EbicsXmlFactory.CreateTransformsType(new[] { EbicsXmlFactory.CreateTransformType(C14N) });
            var reference = EbicsXmlFactory.CreateReferenceType("#xpointer(//*[@authenticate='true'])", transforms, EbicsXmlFactory.CreateDigestMethodType(Sha256), this.digest);
            var signedInfo = EbicsXmlFactory.CreateSignedInfoType(EbicsXmlFactory.CreateCanonicalizationMethodType(C14N), EbicsXmlFactory.CreateSignatureMethodType(RsaSha256), new[] { reference });
            this.SignatureType = new SignatureType { SignedInfo = signedInfo };
        }

        /// <summary>
        /// Signs the canonical ds:SignedInfo of the serialized request with the user's X002 key.
        /// </summary>
        public byte[] Sign(byte[] document)
        {
            return this.session.User.Authenticate(Utils.CanonizeSignedInfo(document));
        }

        public SignatureType SignatureType { get; private set; }

        /// <summary>
        /// SHA-256 of the canonical authenticated elements.
        /// </summary>
        public static byte[] Digest(byte[] document)
        {
            return SHA256.HashData(Utils.Canonize(document));
        }

        /// <summary>
        /// Adds the AuthSignature to an ebicsRequest element.
        /// </summary>
        public static void SignRequest(DefaultEbicsRootElement element)
        {
            var signedInfo = new SignedInfo(element.Session, Digest(element.ToByteArray()));
            signedInfo.Build();
            var request = element.DeserializeXml<ebicsRequest>(element.Document);
            request.AuthSignature = signedInfo.SignatureType;
            element.Document = element.SerializeObject(request, "ds");
            request.AuthSignature.SignatureValue = EbicsXmlFactory.CreateSignatureValueType(signedInfo.Sign(element.ToByteArray()));
            element.Document = element.SerializeObject(request, "ds");
        }

        public const string C14N = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315";
        public const string Sha256 = "http://www.w3.org/2001/04/xmlenc#sha256";
        public const string RsaSha256 = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
    }
}

#if H003
namespace Quanotra.Ebics.V24.Core.Xml
{
    using Quanotra.Ebics.V24.Core.Xml.Sig;
#else
namespace Quanotra.Ebics.Core.Xml
{
#endif

    /// <summary>
    /// Request without signature for INI and HIA: the order data travels zipped in clear.
    /// </summary>
    public class UnsecuredRequestElement : DefaultEbicsRootElement
    {
        private readonly OrderType orderType;
        private readonly string orderId;
        private readonly byte[] orderData;

        public UnsecuredRequestElement(EbicsCoreSession session, OrderType orderType, string orderId, byte[] orderData)
            : base(session)
        {
            this.orderType = orderType;
            this.orderId = orderId;
            this.orderData = orderData;
        }

        public void Build()
        {
            var orderDetails = EbicsXmlFactory.CreateOrderDetailsType(OrderAttribute.DZNNN, this.orderId, this.orderType);
            var product = EbicsXmlFactory.CreatProductElementType(Product.Language, Product.ProductName);
            var staticHeader = EbicsXmlFactory.CreateUnsecuredRequestStaticHeaderType(Session.BankID, Session.Partner.PartnerId, Session.User.UserId, product, orderDetails, Session.User.SecurityMedium);
            var header = EbicsXmlFactory.CreateHeader(true, EbicsXmlFactory.CreateEmptyMutableHeaderType(), staticHeader);
            var body = EbicsXmlFactory.CreateBody(EbicsXmlFactory.CreateDataTransfer(EbicsXmlFactory.CreateOrderData(this.orderData)));
            var request = EbicsXmlFactory.CreateEbicsUnsecuredRequest(header, body, Configuration.Settings.Revision, Configuration.Settings.Version);
            Document = SerializeObject(request, "ds");
        }
    }

    /// <summary>
    /// INI order data: the user's A005 signature public key.
    /// </summary>
    public class SignaturePubKeyOrderDataElement : DefaultEbicsRootElement
    {
        public SignaturePubKeyOrderDataElement(EbicsCoreSession session)
            : base(session)
        {
        }

        public void Build()
        {
            X509DataType x509Data = null;
            if (Session.Bank.UseCertificate)
            {
                x509Data = EbicsXmlFactory.CreateX509DataType(Session.User.Description, Session.User.A005Certificate.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Cert));
            }
            var key = Session.User.A005PublicKey;
            var pubKeyValue = EbicsXmlFactory.CreatePubKeyValueType(EbicsXmlFactory.CreateRSAKeyValueType(key.Exponent, key.Modulus), DateTime.Now);
            var info = EbicsXmlFactory.CreateSignaturePubKeyInfoType(x509Data, pubKeyValue, Configuration.Settings.SignatureVersion);
            Document = SerializeObject(EbicsXmlFactory.CreateSignaturePubKeyOrderData(info, Session.Partner.PartnerId, Session.User.UserId), "ds");
        }
    }

    /// <summary>
    /// HPB request: signed with X002 but carrying no bank key digests, since the bank keys are
    /// what it asks for.
    /// </summary>
    public class NoPubKeyDigestsRequestElement : DefaultEbicsRootElement
    {
        private ebicsNoPubKeyDigestsRequest request;

        public NoPubKeyDigestsRequestElement(EbicsCoreSession session)
            : base(session)
        {
        }

        public void Build()
        {
            var orderDetails = EbicsXmlFactory.CreateOrderDetailsType(OrderAttribute.DZHNN, null, OrderType.HPB);
            var product = EbicsXmlFactory.CreatProductElementType(Product.Language, Product.ProductName);
            var staticHeader = EbicsXmlFactory.CreateNoPubKeyDigestsRequestStaticHeaderType(Session.BankID, Utils.GenerateNonce(), DateTime.UtcNow, Session.Partner.PartnerId, Session.User.UserId, product, orderDetails, Session.User.SecurityMedium);
            var header = EbicsXmlFactory.CreateDigestsRequestHeader(true, EbicsXmlFactory.CreateEmptyMutableHeaderType(), staticHeader);
            this.request = EbicsXmlFactory.CreateEbicsNoPubKeyDigestsRequest(Configuration.Settings.Revision, Configuration.Settings.Version, header, EbicsXmlFactory.CreateDigestsRequestBody());
            Document = SerializeObject(this.request, "ds");
        }

        public byte[] Digest => SignedInfo.Digest(ToByteArray());

        public SignatureType AuthSignature
        {
            get => this.request.AuthSignature;
            set
            {
                this.request.AuthSignature = value;
                Document = SerializeObject(this.request, "ds");
            }
        }

        public byte[] SignatureValue
        {
            set
            {
                this.request.AuthSignature.SignatureValue = EbicsXmlFactory.CreateSignatureValueType(value);
                Document = SerializeObject(this.request, "ds");
            }
        }
    }

    /// <summary>
    /// Bank answer to INI, HIA and HPB; for HPB it carries the encrypted bank keys.
    /// </summary>
    public class KeyManagementResponseElement : DefaultResponseElement
    {
        public KeyManagementResponseElement(EbicsCoreSession session, IContentFactory factory, string name)
            : base(session, factory, name)
        {
        }

        public void Build()
        {
            Parse(Factory);
            this.Response = DeserializeXml<ebicsKeyManagementResponse>(Document);
            ReturnCode = ResponseCode(this.Response.header.mutable, this.Response.body);
        }

        public ebicsKeyManagementResponse Response { get; private set; }

        public byte[] OrderData => this.Response.body.DataTransfer.OrderData.Value;

        public byte[] TransactionKey => this.Response.body.DataTransfer.DataEncryptionInfo.TransactionKey;

        /// <summary>
        /// The technical code of the header, or when it is OK the business code of the body.
        /// </summary>
        internal static ReturnCode ResponseCode(ResponseMutableHeaderType mutable, ebicsResponseBody body)
        {
            var code = ReturnCode.ToReturnCode(mutable.ReturnCode, mutable.ReportText);
            if (code.Code == ReturnCode.EBICS_OK.Code && body?.ReturnCode?.Value != null)
            {
                code = ReturnCode.ToReturnCode(body.ReturnCode.Value);
            }
            return code;
        }
    }

    /// <summary>
    /// Bank answer within a transaction; Build throws on any code other than OK.
    /// </summary>
    public abstract class TransactionResponseElement : DefaultResponseElement
    {
        protected TransactionResponseElement(EbicsCoreSession session, IContentFactory factory, OrderType orderType, string name)
            : base(session, factory, name)
        {
            this.OrderType = orderType;
        }

        public virtual void Build()
        {
            Parse(Factory);
            this.Response = DeserializeXml<ebicsResponse>(Document);
            ReturnCode = KeyManagementResponseElement.ResponseCode(this.Response.header.mutable, this.Response.body);
            Report();
        }

        public ebicsResponse Response { get; private set; }

        public OrderType OrderType { get; }
    }

    /// <summary>
    /// Bank answer to the initialisation of a transaction: it names the transaction.
    /// </summary>
    public class InitializationResponseElement : TransactionResponseElement
    {
        public InitializationResponseElement(EbicsCoreSession session, IContentFactory factory, OrderType orderType, string name)
            : base(session, factory, orderType, name)
        {
        }

        public override void Build()
        {
            base.Build();
            this.TransactionId = this.Response.header.@static.TransactionID;
        }

        public byte[] TransactionId { get; private set; }
    }

    /// <summary>
    /// Bank answer to one transfer segment.
    /// </summary>
    public class TransferResponseElement : TransactionResponseElement
    {
        public TransferResponseElement(EbicsCoreSession session, OrderType orderType, IContentFactory factory, string name)
            : base(session, factory, orderType, name)
        {
        }
    }

    /// <summary>
    /// Bank answer to a download receipt: EBICS_DOWNLOAD_POSTPROCESS_DONE is the positive answer.
    /// </summary>
    public class ReceiptResponseElement : TransferResponseElement
    {
        public ReceiptResponseElement(EbicsCoreSession session, OrderType orderType, IContentFactory factory, string name)
            : base(session, orderType, factory, name)
        {
        }

        protected override void CheckReturnCode(ReturnCode returnCode)
        {
            if (returnCode != ReturnCode.EBICS_DOWNLOAD_POSTPROCESS_DONE)
            {
                base.CheckReturnCode(returnCode);
            }
        }
    }

    /// <summary>
    /// A transfer phase request: only the host, the transaction and the segment are named.
    /// </summary>
    public abstract class TransferRequestElement : DefaultEbicsRootElement
    {
        protected TransferRequestElement(EbicsCoreSession session, OrderType type, int segmentNumber, bool lastSegment, byte[] transactionId)
            : base(session)
        {
            this.Type = type;
            this.SegmentNumber = segmentNumber;
            this.LastSegment = lastSegment;
            this.TransactionId = transactionId;
        }

        public void Build()
        {
            BuildTransfer();
            SignedInfo.SignRequest(this);
        }

        public abstract void BuildTransfer();

        public OrderType Type { get; }
        public int SegmentNumber { get; }
        public bool LastSegment { get; }
        public byte[] TransactionId { get; }
    }

    /// <summary>
    /// One segment of the encrypted order data of an upload.
    /// </summary>
    public class UploadTransferRequestElement : TransferRequestElement
    {
        private readonly byte[] segment;

        public UploadTransferRequestElement(EbicsCoreSession session, OrderType type, int segmentNumber, bool lastSegment, byte[] transactionId, byte[] segment)
            : base(session, type, segmentNumber, lastSegment, transactionId)
        {
            this.segment = segment;
        }

        public override void BuildTransfer()
        {
            var mutableHeader = EbicsXmlFactory.CreateMutableHeaderType("Transfer", EbicsXmlFactory.CreateSegmentNumber(SegmentNumber, LastSegment));
            var staticHeader = EbicsXmlFactory.CreateStaticHeaderType(Session.BankID, TransactionId);
            var header = EbicsXmlFactory.CreateEbicsRequestHeader(true, mutableHeader, staticHeader);
            var body = EbicsXmlFactory.CreateEbicsRequestBody(EbicsXmlFactory.CreateDataTransferRequestType(EbicsXmlFactory.CreateEbicsRequestOrderData(this.segment)));
            Document = SerializeObject(EbicsXmlFactory.CreateEbicsRequest(Configuration.Settings.Revision, Configuration.Settings.Version, header, body), "ds");
        }
    }

    /// <summary>
    /// Receipt of a download: code 0 confirms it, so the bank does not serve the data again.
    /// </summary>
    public class ReceiptRequestElement : DefaultEbicsRootElement
    {
        private readonly byte[] transactionId;
        private readonly int receiptCode;

        public ReceiptRequestElement(EbicsCoreSession session, byte[] transactionId, int receiptCode)
            : base(session)
        {
            this.transactionId = transactionId;
            this.receiptCode = receiptCode;
        }

        public void Build()
        {
            var mutableHeader = EbicsXmlFactory.CreateMutableHeaderType("Receipt", null);
            var staticHeader = EbicsXmlFactory.CreateStaticHeaderType(Session.BankID, this.transactionId);
            var header = EbicsXmlFactory.CreateEbicsRequestHeader(true, mutableHeader, staticHeader);
            var body = EbicsXmlFactory.CreateEbicsRequestBody(EbicsXmlFactory.CreateTransferReceipt(true, this.receiptCode));
            Document = SerializeObject(EbicsXmlFactory.CreateEbicsRequest(Configuration.Settings.Revision, Configuration.Settings.Version, header, body), "ds");
            SignedInfo.SignRequest(this);
        }
    }

    /// <summary>
    /// Initialisation of an upload: the A005 signature of the order data and the transaction
    /// key, both encrypted for the bank; the order data itself follows in Segments.
    /// </summary>
    public class UploadInitializationRequestElement : InitializationRequestElement
    {
        private readonly OrderAttribute orderAttribute;
        private readonly byte[] content;

        public UploadInitializationRequestElement(EbicsCoreSession session, OrderType type, OrderAttribute orderAttribute, byte[] content)
            : base(session, type, GenerateName(type))
        {
            this.orderAttribute = orderAttribute;
            this.content = content;
        }

        public override void BuildInitialization()
        {
            // The transaction key (this.nonce) encrypts the data; the header gets a nonce of its own.
            byte[] encrypted = Encryption.Encrypt(Compression.Zip(this.content), this.nonce);
            for (int offset = 0; offset < encrypted.Length || offset == 0; offset += SegmentSize)
            {
                Segments.Add(encrypted.AsSpan(offset, Math.Min(SegmentSize, encrypted.Length - offset)).ToArray());
            }

            var orderSignature = EbicsXmlFactory.CreateOrderSignatureDataType(Configuration.Settings.SignatureVersion, Session.Partner.PartnerId, Session.User.UserId, Session.User.Sign(this.content));
            var userSignature = SerializeObject(EbicsXmlFactory.CreateUserSignatureDataSigBookType(new[] { orderSignature }), "ds");
            byte[] signatureData = Encryption.Encrypt(Compression.Zip(Encoding.UTF8.GetBytes(userSignature.ToString())), this.nonce);

            var orderType = EbicsXmlFactory.CreateOrderType(Type.ToString());
            StaticHeaderOrderDetailsType orderDetails;
            if (Type.Equals(OrderType.FUL))
            {
                var orderParams = EbicsXmlFactory.CreateFULOrderParamsType(EbicsXmlFactory.CreateFileFormatType(Configuration.Settings.CountryCode, Session.GetSessionParam("FORMAT")));
                orderDetails = EbicsXmlFactory.CreateStaticHeaderOrderDetailsType(Session.Partner.NextOrderId(), this.orderAttribute, orderType, orderParams);
            }
            else
            {
                orderDetails = EbicsXmlFactory.CreateStaticHeaderOrderDetailsType(Session.Partner.NextOrderId(), this.orderAttribute, orderType, EbicsXmlFactory.CreateStandardOrderParamsType());
            }

            var product = EbicsXmlFactory.CreateProduct(Product.Language, Product.ProductName);
            var authentication = EbicsXmlFactory.CreateAuthentication(Configuration.Settings.AuthenticationVersion, SignedInfo.Sha256, DecodeHex(Session.Bank.X002Digest));
            var encryption = EbicsXmlFactory.CreateEncryption(Configuration.Settings.EncryptionVersion, SignedInfo.Sha256, DecodeHex(Session.Bank.E002Digest));
            var staticHeader = EbicsXmlFactory.CreateStaticHeaderType(Session.BankID, Utils.GenerateNonce(), Segments.Count, Session.Partner.PartnerId, product, Session.User.SecurityMedium, Session.User.UserId, DateTime.UtcNow, orderDetails, EbicsXmlFactory.CreateBankPubKeyDigests(authentication, encryption));
            var header = EbicsXmlFactory.CreateEbicsRequestHeader(true, EbicsXmlFactory.CreateMutableHeaderType("Initialisation", null), staticHeader);

            var pubKeyDigest = EbicsXmlFactory.CreateEncryptionPubKeyDigest(Configuration.Settings.EncryptionVersion, SignedInfo.Sha256, DecodeHex(Session.Bank.E002Digest));
            var dataTransfer = EbicsXmlFactory.CreateDataTransferRequestType(EbicsXmlFactory.CreateDataEncryptionInfo(true, pubKeyDigest, GenerateTransactionKey()), EbicsXmlFactory.CreateSignatureData(true, signatureData));
            var request = EbicsXmlFactory.CreateEbicsRequest(Configuration.Settings.Revision, Configuration.Settings.Version, header, EbicsXmlFactory.CreateEbicsRequestBody(dataTransfer));
            Document = SerializeObject(request, "ds");
        }

        public List<byte[]> Segments { get; } = new List<byte[]>();

        public const int SegmentSize = 1024 * 1024;
    }
}
