/*
 * Represents EBICS XML messages as elements that each keep one XDocument in Document, with
 * download request and response types built on shared abstract bases. Request types assemble an
 * ebicsRequest object graph through EbicsXmlFactory from session data (bank host id, partner,
 * user, bank key digests and configuration settings) and serialize it into Document. Response
 * types load Document from a content factory stream, read values out of the parsed Response, and
 * raise bank errors through Report. Document must be set before GetXmlPayload or ToByteArray write
 * it out. Download initialization and transfer each have a request and response pair, and transfer
 * requests carry a segment number, a last-segment flag and a transaction id.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Quanotra.Ebics.Core.Exceptions;
using Quanotra.Ebics.Core.Interfaces;
using System.Xml.Serialization;
using Quanotra.Ebics.Core.Helpers;

namespace Quanotra.Ebics.Core.Xml
{
    /// <summary>
    /// Default element implementation
    /// </summary>
    public abstract class DefaultEbicsRootElement : IEbicsRootElement
    {
        private EbicsCoreSession session;
        private IConfiguration configuration;
        private Product product;

        /// <summary>
        /// Configuration and product are copied once from the session. With a null session both
        /// stay null, and Trace then fails on the null configuration.
        /// </summary>
        public DefaultEbicsRootElement(EbicsCoreSession session)
        {
            this.session = session;

            this.configuration = this.session?.Configuration;
            this.product = this.session?.Product;
        }

        /// <summary>
        /// Writes through a StringWriter with the shared writer settings and binds the given prefix
        /// to the XML digital signature namespace, so signature elements use that prefix. It then
        /// parses the text back into an XDocument. The serializer is built from request.GetType(),
        /// so a null request throws.
        /// </summary>
        public XDocument SerializeObject(object request, string prefix = "ds")
        {
            using (StringWriter sw = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(sw, XmlSerialization.WriterSettings))
                {

                    XmlSerializerNamespaces nmspace = new XmlSerializerNamespaces();
                    nmspace.Add(prefix, "http://www.w3.org/2000/09/xmldsig#");
                    XmlSerializer xml = new XmlSerializer(request.GetType());

                    xml.Serialize(writer, request, nmspace);

                    return XDocument.Parse(sw.ToString());
                }
            }
        }

        /// <summary>
        /// Saves the document into a memory stream and reads it back as T, skipping whitespace-only
        /// nodes.
        /// </summary>
        public T DeserializeXml<T>(XDocument request) where T : class, new()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                request.Save(stream);

                // Save leaves the position at the end, so without rewinding the reader would find
                // no content.
                stream.Seek(0, SeekOrigin.Begin);

                var serializer = new XmlSerializer(typeof(T));

                var settings = new XmlReaderSettings { IgnoreWhitespace = true };

                using (XmlReader reader = XmlReader.Create(stream, settings))
                {
                    return serializer.Deserialize(reader) as T;
                }
            }
        }

        /// <summary>
        /// Produces indented UTF-8 without a byte order mark and keeps the XML declaration, unlike
        /// ToByteArray.
        /// </summary>
        public byte[] GetXmlPayload()
        {
            MemoryStream ms = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings()
            {
                Indent = true,
                Encoding = new UTF8Encoding(false), //no bom !
            };

            using (XmlWriter writer = XmlWriter.Create(ms, settings))
            {
                // The writer's using block must close before ToArray so its buffered output is
                // flushed into the stream.
                this.Document.WriteTo(writer);
            }

            return ms.ToArray();
        }

        /// <summary>
        /// Does nothing by default; subclasses override it to add their own checks.
        /// </summary>
        public virtual void Validate()
        {
        }

        public void Trace()
        {
            // Passes the whole element to the configured trace manager.
            this.configuration.TraceManager.Trace(this);
        }

        public byte[] ToByteArray()
        {
            MemoryStream ms = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings()
            {
                Encoding = new UTF8Encoding(false), 
                OmitXmlDeclaration = true, 
                Indent = true,
            };

            try
            {
                using (XmlWriter writer = XmlWriter.Create(ms, settings))
                {
                    this.Document.WriteTo(writer);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            // Serialized without an XML declaration, and self-closing tags are then compacted in
            // the text, e.g. "<Tag />" becomes "<Tag/>".
            var result = ms.ToArray();

            //in c#, cannot use XmlWriter.WriteEmptyTag(); le empty tags must not have space before the closure
            string str = Encoding.UTF8.GetString(result, 0, result.Length).Replace(" />", "/>");
            return Encoding.UTF8.GetBytes(str);
        }

        public static string GenerateName(OrderType prefix)
        {
            Random rand = new Random(32);
            return prefix.ToString() + rand.Next().ToString();
        }

        public static string GenerateName(string prefix)
        {
            Random rand = new Random(32);
            return prefix + rand.Next().ToString();
        }

        public EbicsCoreSession Session => this.session;

        public IConfiguration Configuration => this.configuration;

        public Product Product => this.product;

        /// <summary>
        /// Filled by a subclass build method or by Parse, and read by both byte output methods.
        /// </summary>
        public XDocument Document { get; set; }
    }

    /// <summary>
    /// Default element for bank response
    /// </summary>
    public abstract class DefaultResponseElement : DefaultEbicsRootElement
    {
        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="session">the ebics session</param>
        /// <param name="factory">the response content</param>
        /// <param name="name">the element name</param>
        public DefaultResponseElement(EbicsCoreSession session, IContentFactory factory, string name) : base(session)
        {
            this.Factory = factory;
            this.Name = name;
        }

        /// <summary>
        /// Parsing method for the response
        /// </summary>
        /// <param name="factory">the response content</param>
        public void Parse(IContentFactory factory)
        {
            // Loads from the stream of the factory passed in, not from the Factory stored at
            // construction.
            Document = XDocument.Load(factory.Stream);
        }

        /// <summary>
        /// Reporting method, by default, throw an exception
        /// based on a reason.
        /// </summary>
        public void Report()
        {
            // ReturnCode has a protected setter, so a subclass must assign it before Report is
            // called.
            CheckReturnCode(ReturnCode);
        }

        /// <summary>
        /// check the return code of the bank response
        /// </summary>
        protected virtual void CheckReturnCode(Exceptions.ReturnCode returnCode)
        {
            // A successful code returns quietly. Otherwise the return code object raises its own
            // exception through ThrowException.
            if (returnCode.Ok)
            {
                return;
            }

            returnCode.ThrowException();
        }

        public IContentFactory Factory { get; }

        public string Name { get; }

        public ReturnCode ReturnCode { get; protected set; }
    }

    public class DownloadInitializationRequestElement : InitializationRequestElement
    {
        private DateTime startRange;
        private DateTime endRange;

        /// <summary>
        /// The element name is derived from the order type. The date range is kept for later use,
        /// and only the FDL branch of BuildInitialization reads it.
        /// </summary>
        public DownloadInitializationRequestElement(EbicsCoreSession session, OrderType type, DateTime startRange, DateTime endRange) : base(session, type, DefaultEbicsRootElement.GenerateName(type)) 
        {
            this.startRange = startRange;
            this.endRange = endRange;
        }

        public override void BuildInitialization()
        {
            //build the order type
            StaticHeaderOrderDetailsTypeOrderType orderType = EbicsXmlFactory.CreateOrderType(Type.ToString());

            StaticHeaderOrderDetailsType orderDetails;

            //fetch files has a special section
            if (Type.Equals(OrderType.FDL))
            {
                //adding File Format
                FileFormatType fileFormat = EbicsXmlFactory.CreateFileFormatType(Configuration.Settings.CountryCode, Session.GetSessionParam("FORMAT"));

                // For FDL, the file format combines the configured country code with the session
                // parameter "FORMAT". It is null when that parameter was never added.
                FDLOrderParamsType orderTypeParams = EbicsXmlFactory.CreateFDLOrderParamsType(fileFormat);

                FDLOrderParamsTypeDateRange range = EbicsXmlFactory.CreateDateRange(startRange, endRange);
                // The start and end dates from the constructor become the FDL date range.
                orderTypeParams.DateRange = range;

                //Test variable for TEST or PROD environment. Only sent for TEST
                //False = PROD
                //True = TEST
                if (System.Convert.ToBoolean(Session.GetSessionParam("TEST")))
                {
                    // Reached only when the session parameter "TEST" parses as true.
                    // Convert.ToBoolean treats a missing (null) value as false and throws
                    // FormatException for text other than true or false, ignoring case.
                    ParameterValue paramValue = EbicsXmlFactory.CreateValue("String", "TRUE");
                    Parameter param = EbicsXmlFactory.CreateParameter("TEST", paramValue);
                    orderTypeParams.Parameter = new Parameter[] { param };
                }

                // Only FDL takes an order id from the partner's NextOrderId. Both branches use the
                // DZHNN attribute.
                orderDetails = EbicsXmlFactory.CreateStaticHeaderOrderDetailsType(Session.Partner.NextOrderId(), OrderAttribute.DZHNN, orderType, orderTypeParams);
            }
            else
            {
                StandardOrderParamsType orderTypeParams = EbicsXmlFactory.CreateStandardOrderParamsType();
                // Other order types send no order id and standard order parameters.
                orderDetails = EbicsXmlFactory.CreateStaticHeaderOrderDetailsType(null, OrderAttribute.DZHNN, orderType, orderTypeParams);
            }

            // The initialization phase has no segment number, unlike transfer requests.
            MutableHeaderType mutable = EbicsXmlFactory.CreateMutableHeaderType("Initialisation", null);
            StaticHeaderTypeProduct product = EbicsXmlFactory.CreateProduct(Product.Language, Product.ProductName);
            // Both digests are declared as SHA-256 by the algorithm URI, and their hex strings are
            // decoded to bytes. The session sets these digests when it is built with bank keys.
            StaticHeaderTypeBankPubKeyDigestsAuthentication authentication = EbicsXmlFactory.CreateAuthentication(Configuration.Settings.AuthenticationVersion, "http://www.w3.org/2001/04/xmlenc#sha256", DecodeHex(Session.Bank.X002Digest));
            StaticHeaderTypeBankPubKeyDigestsEncryption encryption = EbicsXmlFactory.CreateEncryption(Configuration.Settings.EncryptionVersion, "http://www.w3.org/2001/04/xmlenc#sha256", DecodeHex(Session.Bank.E002Digest));
            StaticHeaderTypeBankPubKeyDigests digests = EbicsXmlFactory.CreateBankPubKeyDigests(authentication, encryption);
            // The timestamp is taken from the local clock through DateTime.Now.
            StaticHeaderType stHeaderType = EbicsXmlFactory.CreateStaticHeaderType(Session.BankID, this.nonce, Session.Partner.PartnerId, product, Session.User.SecurityMedium, Session.User.UserId, DateTime.Now, orderDetails, digests);
            ebicsRequestHeader header = EbicsXmlFactory.CreateEbicsRequestHeader(true, mutable, stHeaderType);
            ebicsRequestBody body = EbicsXmlFactory.CreateEbicsRequestBody();
            ebicsRequest request = EbicsXmlFactory.CreateEbicsRequest(Configuration.Settings.Revision, Configuration.Settings.Version, header, body);

            // Document is replaced on each call, so building again discards the previous request.
            Document = SerializeObject(request, "ds");
        }
    }

    public class DownloadInitializationResponseElement : InitializationResponseElement
    {
        private int numSegments;
        private int segmentNumber;
        private bool lastSegment;
        private byte[] transactionKey;
        private byte[] orderData;

        public DownloadInitializationResponseElement(EbicsCoreSession session, IContentFactory factory, OrderType orderType, string name)
            :base(session, factory, orderType, name)
        {
        }

        public override void Build()
        {
            // Runs first because the values below are read from Response.
            base.Build();

            // Both header values are converted with Convert.ToInt32, so one segment of three gives
            // NumSegments 3 and SegmentNumber 1.
            this.numSegments = System.Convert.ToInt32(Response.header.@static.NumSegments);
            this.segmentNumber = System.Convert.ToInt32(Response.header.mutable.SegmentNumber.Value);
            this.lastSegment = Response.header.mutable.SegmentNumber.lastSegment;
            // The transaction key and the order data from this first response are kept as received
            // and exposed unchanged.
            this.transactionKey = Response.body.DataTransfer.DataEncryptionInfo.TransactionKey;
            this.orderData = Response.body.DataTransfer.OrderData.Value;
        }

        public int NumSegments => this.numSegments;

        public int SegmentNumber => this.segmentNumber;

        public byte[] OrderData => this.orderData;

        public byte[] TransactionKey => this.transactionKey;
    }

    public class DownloadTransferRequestElement : TransferRequestElement
    {
        public DownloadTransferRequestElement(EbicsCoreSession session, OrderType type, int segmentNumber, bool lastSegment, byte[] transactionId)
            : base(session, type, segmentNumber, lastSegment, transactionId)
        {
        }


        public override void BuildTransfer()
        {
            // Each transfer request names one segment and whether it is the last, e.g. segment 2
            // of 3 with LastSegment false.
            MutableHeaderTypeSegmentNumber segmentNumber = EbicsXmlFactory.CreateSegmentNumber(SegmentNumber, LastSegment);
            MutableHeaderType mutableHeader = EbicsXmlFactory.CreateMutableHeaderType("Transfer", segmentNumber);
            // The static header carries only the host id and the transaction id.
            StaticHeaderType headerType = EbicsXmlFactory.CreateStaticHeaderType(Session.BankID, TransactionId);
            ebicsRequestHeader header = EbicsXmlFactory.CreateEbicsRequestHeader(true, mutableHeader, headerType);
            ebicsRequestBody body = EbicsXmlFactory.CreateEbicsRequestBody();
            ebicsRequest request = EbicsXmlFactory.CreateEbicsRequest(Configuration.Settings.Revision, Configuration.Settings.Version, header, body);

            // The same "ds" prefix as the initialization request is used for the signature
            // namespace.
            Document = SerializeObject(request, "ds");
        }
    }

    public class DownloadTransferResponseElement : TransferResponseElement
    {
        public DownloadTransferResponseElement(EbicsCoreSession session, OrderType orderType, IContentFactory factory, string name)
            : base(session, orderType, factory, name)
        {
        }

        public override void Build()
        {
            // The base build must run first so that Response is available.
            base.Build();

            // Holds only this segment's order data. Callers combine segments themselves.
            OrderData = Response.body.DataTransfer.OrderData.Value;
        }

        public byte[] OrderData { get; private set; }
    }
}
