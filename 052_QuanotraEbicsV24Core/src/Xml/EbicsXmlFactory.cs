using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Quanotra.Ebics.Core.Helpers;
#if H003
using Quanotra.Ebics.V24.Core.Xml.Sig;
#endif
using System.Xml.Serialization;

#if H003
namespace Quanotra.Ebics.V24.Core.Xml
#else
namespace Quanotra.Ebics.Core.Xml
#endif
{
	/// <summary>
	/// Static builders for the protocol's XML-serializable types, plus helpers that move order
	/// parameters through XML to rebind them to a concrete serializable type.
	/// </summary>
	public class EbicsXmlFactory
	{
	    public static X509DataType CreateX509DataType (string x509SubjectName, byte[] x509Certificate)
		{
			X509DataType x509Data = new X509DataType ();
			// The subject name becomes the element name and the certificate the matching item, so
			// both arrays must stay the same length and order.
			x509Data.ItemsElementName = new[] { x509SubjectName };
			x509Data.Items = new[] { x509Certificate };

			return x509Data;
		}

		public static RSAKeyValueType CreateRSAKeyValueType (byte[] exponent, byte[] modulus)
		{
			return new RSAKeyValueType
			{
				Exponent = exponent,
				Modulus = modulus
			};
		}

		/// <summary>
		/// Identical to CreatePubKeyValueType; TimeStampSpecified must be true or the serializer
		/// leaves the timestamp out.
		/// </summary>
		public static PubKeyValueType CreateH003PubKeyValueType (RSAKeyValueType rsaKeyValue, DateTime timeStamp)
		{
			return new PubKeyValueType
			{
				RSAKeyValue = rsaKeyValue,
				TimeStamp = timeStamp,
				TimeStampSpecified = true
			};
		}

		public static EncryptionPubKeyInfoType CreateEncryptionPubKeyInfoType (string encryptionVersion, PubKeyValueType pubKeyValue, X509DataType x509Data)
		{
			var encryptionPubKeyInfoType = new EncryptionPubKeyInfoType
			{
				EncryptionVersion = encryptionVersion,
				PubKeyValue = pubKeyValue
			};
			// A null certificate leaves X509Data unset, so the element is omitted and only the raw
			// RSA key is sent.
			if (x509Data != null)
			{
				encryptionPubKeyInfoType.X509Data = x509Data;
			}

			return encryptionPubKeyInfoType;
		}

		public static AuthenticationPubKeyInfoType CreateAuthenticationPubKeyInfoType (string authenticationVersion, PubKeyValueType pubKeyValue, X509DataType x509Data)
		{
			var authenticationPubKeyInfoType = new AuthenticationPubKeyInfoType
			{
				AuthenticationVersion = authenticationVersion,
				PubKeyValue = pubKeyValue
			};
			if (x509Data != null)
			{
				authenticationPubKeyInfoType.X509Data = x509Data;
			}

			return authenticationPubKeyInfoType;
		}

		public static HIARequestOrderDataType CreateHIARequestOrderDataType (AuthenticationPubKeyInfoType authenticationPubKeyInfo, EncryptionPubKeyInfoType encryptionPubKeyInfo, string partnerId, string userId)
		{
			return new HIARequestOrderDataType
			{
				AuthenticationPubKeyInfo = authenticationPubKeyInfo,
				EncryptionPubKeyInfo = encryptionPubKeyInfo,
				PartnerID = partnerId,
				UserID = userId
			};
		}

		public static OrderDetailsType CreateOrderDetailsType (OrderAttribute orderAttribute, string orderId, OrderType orderType)
		{
			var orderDetailsType = new OrderDetailsType
			{
				OrderAttribute = Converter.ToOrderAttributeType(orderAttribute)
			};
			// A null or empty order id leaves OrderID unset so the element is not written at all.
			if (!string.IsNullOrEmpty(orderId))
			{
				orderDetailsType.OrderID = orderId;
			}
			orderDetailsType.OrderType = Converter.ToOrderType(orderType);

			return orderDetailsType;
		}

		public static ProductElementType CreatProductElementType (string language, string product)
		{
			return new ProductElementType
			{
				Language = language,
				Value = product
			};
		}

		public static UnsecuredRequestStaticHeaderType CreateUnsecuredRequestStaticHeaderType (string hostId, string partnerId, string userId, ProductElementType product, OrderDetailsType orderDetails, string securityMedium)
		{
			return new UnsecuredRequestStaticHeaderType
			{
				HostID = hostId,
				PartnerID = partnerId,
				UserID = userId,
				Product = product,
				OrderDetails = orderDetails,
				SecurityMedium = securityMedium
			};
		}

		public static EmptyMutableHeaderType CreateEmptyMutableHeaderType ()
		{
			return new EmptyMutableHeaderType();
		}

		/// <summary>
		/// Unsecured requests carry no signature; the authenticate flag marks the header for
		/// authentication handling.
		/// </summary>
		public static ebicsUnsecuredRequestHeader CreateHeader (bool authenticate, EmptyMutableHeaderType mutable, UnsecuredRequestStaticHeaderType xstatic)
		{
			return new ebicsUnsecuredRequestHeader
			{
				authenticate = authenticate,
				mutable = mutable,
				@static = xstatic
			};
		}

		public static ebicsUnsecuredRequestBodyDataTransferOrderData CreateOrderData (byte[] orderData)
		{
			return new ebicsUnsecuredRequestBodyDataTransferOrderData
			{
				Value = orderData
			};
		}

		public static ebicsUnsecuredRequestBodyDataTransfer CreateDataTransfer (ebicsUnsecuredRequestBodyDataTransferOrderData orderData)
		{
			return new ebicsUnsecuredRequestBodyDataTransfer
			{
				OrderData = orderData
			};
		}

		public static ebicsUnsecuredRequestBody CreateBody (ebicsUnsecuredRequestBodyDataTransfer dataTransfer)
		{
			return new ebicsUnsecuredRequestBody
			{
				DataTransfer = dataTransfer
			};
		}

		public static ebicsUnsecuredRequest CreateEbicsUnsecuredRequest (ebicsUnsecuredRequestHeader header, ebicsUnsecuredRequestBody body, int revision, string version)
		{
			return new ebicsUnsecuredRequest
			{
				header = header,
				body = body,
				Revision = revision,
				Version = version
			};
		}

		public static PubKeyValueType CreatePubKeyValueType (RSAKeyValueType rsaKeyValue, DateTime timeStamp)
		{
			return new PubKeyValueType
			{
				RSAKeyValue = rsaKeyValue,
				TimeStamp = timeStamp,
				TimeStampSpecified = true
			};
		}

		public static SignaturePubKeyInfoType CreateSignaturePubKeyInfoType (X509DataType x509Data, PubKeyValueType pubKeyValue, string signatureVersion)
		{
			var signaturePubKeyInfoType = new SignaturePubKeyInfoType();
			if (x509Data != null)
			{
				signaturePubKeyInfoType.X509Data = x509Data;
			}
			signaturePubKeyInfoType.PubKeyValue = pubKeyValue;
			signaturePubKeyInfoType.SignatureVersion = signatureVersion;

			return signaturePubKeyInfoType;
		}

		public static SignaturePubKeyOrderDataType CreateSignaturePubKeyOrderData (SignaturePubKeyInfoType signaturePubKeyInfo, string partnerId, string userId)
		{
			return new SignaturePubKeyOrderDataType
			{
				SignaturePubKeyInfo = signaturePubKeyInfo,
				PartnerID = partnerId,
				UserID = userId
			};
		}

		public static NoPubKeyDigestsRequestStaticHeaderType CreateNoPubKeyDigestsRequestStaticHeaderType (string hostId, byte[] nonce, DateTime timestamp, string partnerId, string userId, ProductElementType product, OrderDetailsType orderDetails, string securityMedium)
		{
			return new NoPubKeyDigestsRequestStaticHeaderType
			{
				HostID = hostId,
				Nonce = nonce,
				Timestamp = timestamp,
				PartnerID = partnerId,
				UserID = userId,
				Product = product,
				OrderDetails = orderDetails,
				SecurityMedium = securityMedium,
				TimestampSpecified = true
			};
		}

		/// <summary>
		/// Header for requests sent before the bank's key digests are known, so its static part has
		/// no BankPubKeyDigests.
		/// </summary>
		public static ebicsNoPubKeyDigestsRequestHeader CreateDigestsRequestHeader (bool authenticate, EmptyMutableHeaderType mutable, NoPubKeyDigestsRequestStaticHeaderType xstatic)
		{
			return new ebicsNoPubKeyDigestsRequestHeader
			{
				authenticate = authenticate,
				mutable = mutable,
				@static = xstatic
			};
		}

		public static ebicsNoPubKeyDigestsRequestBody CreateDigestsRequestBody ()
		{
			return new ebicsNoPubKeyDigestsRequestBody();
		}

		/// <summary>
		/// Revision is written as its decimal string, for example 1 becomes "1".
		/// </summary>
		public static ebicsNoPubKeyDigestsRequest CreateEbicsNoPubKeyDigestsRequest (int revision, string version, ebicsNoPubKeyDigestsRequestHeader header, ebicsNoPubKeyDigestsRequestBody body)
		{
			return new ebicsNoPubKeyDigestsRequest
			{
				Revision = revision.ToString(),
				Version = version,
				header = header,
				body = body,

			};
		}

		public static DigestMethodType CreateDigestMethodType (string algorithm)
		{
			return new DigestMethodType
			{
				Algorithm = algorithm
			};
		}

		public static TransformType CreateTransformType (string algorithm)
		{
			return new TransformType
			{
				Algorithm = algorithm
			};
		}

		public static TransformsType CreateTransformsType (TransformType[] transformArray)
		{
			return new TransformsType
			{
				Transform = transformArray
			};
		}

		/// <summary>
		/// Only the inner Transform array is stored, so a null transforms argument throws a
		/// NullReferenceException.
		/// </summary>
		public static ReferenceType CreateReferenceType (string uri, TransformsType transforms, DigestMethodType digestMethod, byte[] digestValue)
		{
			return new ReferenceType
			{
				URI = uri,
				Transforms = transforms.Transform,
				DigestMethod = digestMethod,
				DigestValue = digestValue
			};
		}

		public static SignatureMethodType CreateSignatureMethodType (string algorithm)
		{
			return new SignatureMethodType
			{
				Algorithm = algorithm
			};
		}

		public static CanonicalizationMethodType CreateCanonicalizationMethodType (string algorithm)
		{
			return new CanonicalizationMethodType
			{
				Algorithm = algorithm
			};
		}

		/// <summary>
		/// Reference is an array and may hold several references; the order given is the order
		/// serialized.
		/// </summary>
		public static SignedInfoType CreateSignedInfoType (CanonicalizationMethodType canonicalizationMethod, SignatureMethodType signatureMethod, ReferenceType[] referenceArray)
		{
			return new SignedInfoType
			{
				SignatureMethod = signatureMethod,
				CanonicalizationMethod = canonicalizationMethod,
				Reference = referenceArray
			};
		}

		public static SignatureValueType CreateSignatureValueType (byte[] signatureValue)
		{
			return new SignatureValueType
			{
				Value = signatureValue
			};
		}

		public static OrderSignatureDataType CreateOrderSignatureDataType (string signatureVersion, string partnerID, string userID, byte[] signatureValue)
		{
			return new OrderSignatureDataType
			{
				SignatureVersion = signatureVersion,
				PartnerID = partnerID,
				UserID = userID,
				SignatureValue = signatureValue
			};
		}

		public static UserSignatureDataSigBookType CreateUserSignatureDataSigBookType (OrderSignatureDataType[] orderSignatureDataArray)
		{
			var result = new UserSignatureDataSigBookType();
			result.Items = orderSignatureDataArray;
			return result;
		}

		public static StaticHeaderOrderDetailsTypeOrderType CreateOrderType (string orderType)
		{
			return new StaticHeaderOrderDetailsTypeOrderType
			{
				Value = orderType
			};
		}

		public static FileFormatType CreateFileFormatType (string countryCode, string value)
		{
			return new FileFormatType
			{
				CountryCode = countryCode,
				Value = value
			};
		}

		public static FULOrderParamsType CreateFULOrderParamsType (FileFormatType fileFormat)
		{
			return new FULOrderParamsType
			{
				FileFormat = fileFormat
			};
		}

		public static ParameterValue CreateValue (string type, string value)
		{
			return new ParameterValue
			{
				Type = type,
				Value = value
			};
		}

		public static Parameter CreateParameter (string name, ParameterValue value)
		{
			return new Parameter
			{
				Name = name,
				Value = value
			};
		}

		public static StandardOrderParamsType CreateStandardOrderParamsType()
		{
			return new StandardOrderParamsType();
		}

		public static StaticHeaderTypeBankPubKeyDigestsAuthentication CreateAuthentication (string version, string algorithm, byte[] value)
		{
			return new StaticHeaderTypeBankPubKeyDigestsAuthentication
			{
				Algorithm = algorithm,
				Version = version,
				Value = value
			};
		}

		public static StaticHeaderTypeBankPubKeyDigestsEncryption CreateEncryption (string version, string algorithm, byte[] value)
		{
			return new StaticHeaderTypeBankPubKeyDigestsEncryption
			{
				Version = version,
				Algorithm = algorithm,
				Value = value
			};
		}

		public static StaticHeaderTypeBankPubKeyDigests CreateBankPubKeyDigests (StaticHeaderTypeBankPubKeyDigestsAuthentication authentication, StaticHeaderTypeBankPubKeyDigestsEncryption encryption)
		{
			return new StaticHeaderTypeBankPubKeyDigests
			{
				Authentication = authentication,
				Encryption = encryption
			};
		}

		public static StaticHeaderTypeProduct CreateProduct (string language, string value)
		{
			return new StaticHeaderTypeProduct
			{
				Language = language,
				Value = value
			};
		}

		/// <summary>
		/// Items and ItemsElementName are parallel arrays: the element name at each index tags the
		/// item at the same index, so reordering one without the other mislabels elements. The
		/// serializer writes them in this order.
		/// </summary>
		public static StaticHeaderType CreateStaticHeaderType (string hostId, byte[] nonce, int numSegments, string partnerId, StaticHeaderTypeProduct product, string securityMedium, string userId, DateTime timestamp, StaticHeaderOrderDetailsType orderDetails, StaticHeaderTypeBankPubKeyDigests bankPubKeyDigests)
		{
			return new StaticHeaderType
			{
				HostID = hostId,
				Items = new object[] { nonce, timestamp, partnerId, userId, product, orderDetails, bankPubKeyDigests, securityMedium, Convert.ToString(numSegments) },
				ItemsElementName = new[] { ItemsChoiceType3.Nonce, ItemsChoiceType3.Timestamp, ItemsChoiceType3.PartnerID, ItemsChoiceType3.UserID, ItemsChoiceType3.Product, ItemsChoiceType3.OrderDetails, ItemsChoiceType3.BankPubKeyDigests, ItemsChoiceType3.SecurityMedium, ItemsChoiceType3.NumSegments },
			};
		}

		/// <summary>
		/// An unrecognised phase name makes TryParse fail and leaves the enum's default value, with
		/// no error raised.
		/// </summary>
		public static MutableHeaderType CreateMutableHeaderType(string transactionPhase, MutableHeaderTypeSegmentNumber segmentNumber)
		{
			MutableHeaderType mutableHeaderType = new MutableHeaderType();
			Enum.TryParse(transactionPhase, out TransactionPhaseType transactionPhaseType);

			mutableHeaderType.TransactionPhase = transactionPhaseType;

			// A null segment number leaves SegmentNumber unset, so the element is omitted.
			if (segmentNumber != null)
			{
				mutableHeaderType.SegmentNumber = segmentNumber;
			}

			return mutableHeaderType;
		}

		public static ebicsRequestHeader CreateEbicsRequestHeader (bool authenticate, MutableHeaderType mutable, StaticHeaderType xstatic)
		{
			return new ebicsRequestHeader
			{
				authenticate = authenticate,
				mutable = mutable,
				@static = xstatic
			};
		}

		public static DataEncryptionInfoTypeEncryptionPubKeyDigest CreateEncryptionPubKeyDigest (string version, string algorithm, byte[] value)
		{
			return new DataEncryptionInfoTypeEncryptionPubKeyDigest
			{
				Version = version,
				Algorithm = algorithm,
				Value = value
			};
		}

		public static DataTransferRequestTypeDataEncryptionInfo CreateDataEncryptionInfo (bool authenticate, DataEncryptionInfoTypeEncryptionPubKeyDigest encryptionPubKeyDigest, byte[] transactionKey)
		{
			return new DataTransferRequestTypeDataEncryptionInfo
			{
				authenticate = authenticate,
				EncryptionPubKeyDigest = encryptionPubKeyDigest,
				TransactionKey = transactionKey
			};
		}

		public static DataTransferRequestTypeSignatureData CreateSignatureData (bool authenticate, byte[] signatureData)
		{
			return new DataTransferRequestTypeSignatureData
			{
				authenticate = authenticate,
				Value = signatureData
			};
		}

		/// <summary>
		/// Item order sets the serialized order: encryption info first, then signature data.
		/// </summary>
		public static DataTransferRequestType CreateDataTransferRequestType (DataTransferRequestTypeDataEncryptionInfo dataEncryptionInfo, DataTransferRequestTypeSignatureData signatureData)
		{
			var dataTransfer = new DataTransferRequestType();
			dataTransfer.Items = new object[] { dataEncryptionInfo, signatureData };

			return dataTransfer;
		}

		public static ebicsRequestBody CreateEbicsRequestBody (DataTransferRequestType dataTransfer)
		{
			ebicsRequestBody body = new ebicsRequestBody();
			body.Items = new object[] { dataTransfer };

			return body;
		}

		public static ebicsRequest CreateEbicsRequest (int revision, string version, ebicsRequestHeader header, ebicsRequestBody body)
		{
			return new ebicsRequest
			{
				Revision = revision.ToString(),
				Version = version,
				header = header,
				body = body
			};
		}

		/// <summary>
		/// Segment numbers are written as decimal strings; lastSegment marks the final segment of
		/// an upload.
		/// </summary>
		public static MutableHeaderTypeSegmentNumber CreateSegmentNumber(long segmentNumber, bool lastSegment)
		{
			return new MutableHeaderTypeSegmentNumber
			{
				Value = segmentNumber.ToString(),
				lastSegment = lastSegment
			};
		}

		/// <summary>
		/// Header for follow-up requests in a transaction: only the host and the transaction id,
		/// with both arrays holding one matching entry.
		/// </summary>
		public static StaticHeaderType CreateStaticHeaderType (string hostId, byte[] transactionId)
		{
			StaticHeaderType staticHeaderType = new StaticHeaderType();
			staticHeaderType.HostID = hostId;
			staticHeaderType.Items = new object[] { transactionId };
			staticHeaderType.ItemsElementName = new[] { ItemsChoiceType3.TransactionID };

			return staticHeaderType;
		}

		public static DataTransferRequestTypeOrderData CreateEbicsRequestOrderData(byte[] oderData)
		{
			return new DataTransferRequestTypeOrderData
			{
				Value = oderData
			};
		}

		public static DataTransferRequestType CreateDataTransferRequestType(DataTransferRequestTypeOrderData orderData)
		{
			DataTransferRequestType dataTransfer = new DataTransferRequestType();

			dataTransfer.Items = new object[] { orderData };

			return dataTransfer;
		}

		public static FDLOrderParamsType CreateFDLOrderParamsType (FileFormatType fileFormat)
		{
			return new FDLOrderParamsType
			{
				FileFormat = fileFormat
			};
		}

		public static FDLOrderParamsTypeDateRange CreateDateRange (DateTime start, DateTime end)
		{
			return new FDLOrderParamsTypeDateRange
			{
				Start = start,
				End = end
			};
		}

		/// <summary>
		/// Same as the overload above but without NumSegments, for requests that do not announce a
		/// segment count.
		/// </summary>
		public static StaticHeaderType CreateStaticHeaderType (string hostId, byte[] nonce, string partnerId, StaticHeaderTypeProduct product, string securityMedium, string userId, DateTime timestamp, StaticHeaderOrderDetailsType orderDetails, StaticHeaderTypeBankPubKeyDigests bankPubKeyDigests)
		{
			return new StaticHeaderType
			{
				HostID = hostId,
				Items = new object[] { nonce, timestamp, partnerId, userId, product, orderDetails, bankPubKeyDigests, securityMedium },
				ItemsElementName = new[] { ItemsChoiceType3.Nonce, ItemsChoiceType3.Timestamp, ItemsChoiceType3.PartnerID, ItemsChoiceType3.UserID, ItemsChoiceType3.Product, ItemsChoiceType3.OrderDetails, ItemsChoiceType3.BankPubKeyDigests, ItemsChoiceType3.SecurityMedium }
			};
		}

		public static ebicsRequestBody CreateEbicsRequestBody()
		{
			return new ebicsRequestBody();
		}

		public static ebicsRequestBodyTransferReceipt CreateTransferReceipt (bool authenticate, int receiptCode)
		{
			return new ebicsRequestBodyTransferReceipt
			{
				authenticate = authenticate,
				ReceiptCode = receiptCode.ToString()
			};
		}

		/// <summary>
		/// Takes TransferReceiptRequestType, not the ebicsRequestBodyTransferReceipt built by
		/// CreateTransferReceipt.
		/// </summary>
		public static ebicsRequestBody CreateEbicsRequestBody (TransferReceiptRequestType transferReceipt)
		{
			var body = new ebicsRequestBody();
			body.Items = new object[] { transferReceipt };

			return body;
		}

		/// <summary>
		/// Round-trips the typed parameters through XML so the private overload can deserialize
		/// them into the type of the empty instance given as output.
		/// </summary>
		public static StaticHeaderOrderDetailsType CreateStaticHeaderOrderDetailsType (string orderId, OrderAttribute orderAttribute, StaticHeaderOrderDetailsTypeOrderType orderType, FULOrderParamsType orderParams)
		{
			var request = SerializeObject(orderParams);
			var output = new FULOrderParamsType();

			return CreateStaticHeaderOrderDetailsType(orderId, orderAttribute, orderType, request, output);
		}

		public static StaticHeaderOrderDetailsType CreateStaticHeaderOrderDetailsType (string orderId, OrderAttribute orderAttribute, StaticHeaderOrderDetailsTypeOrderType orderType, FDLOrderParamsType orderParams)
		{
			XDocument request = SerializeObject(orderParams);
			var output = new FDLOrderParamsType();

			return CreateStaticHeaderOrderDetailsType(orderId, orderAttribute, orderType, request, output);
		}

		public static StaticHeaderOrderDetailsType CreateStaticHeaderOrderDetailsType (string orderId, OrderAttribute orderAttribute, StaticHeaderOrderDetailsTypeOrderType orderType, StandardOrderParamsType orderParams)
		{
			XDocument request = SerializeObject(orderParams);
			var output = new StandardOrderParamsType();

			return CreateStaticHeaderOrderDetailsType(orderId, orderAttribute, orderType, request, output);
		}

		/// <summary>
		/// The output object serves only for its runtime type, which picks the XmlSerializer used
		/// to rebuild the parameters.
		/// </summary>
		private static StaticHeaderOrderDetailsType CreateStaticHeaderOrderDetailsType (string orderId, OrderAttribute orderAttribute, StaticHeaderOrderDetailsTypeOrderType orderType, XDocument orderParams, object output)
		{
			var orderDetails = new StaticHeaderOrderDetailsType();
			if (!string.IsNullOrEmpty(orderId))
			{
				orderDetails.OrderID = orderId;
			}
			orderDetails.OrderAttribute = Converter.ToOrderAttributeType(orderAttribute);
			orderDetails.OrderType = orderType;
			// The parameters are deserialized back into an object before being stored as the
			// details' Item.
			var item = DeserializeXml(orderParams, output);
			orderDetails.Item = item;

			return orderDetails;
		}

		/// <summary>
		/// Serializes the document to memory and deserializes it as the runtime type of output;
		/// output's own values are never read.
		/// </summary>
		public static object DeserializeXml(XDocument request, object output)
		{
			var memStm = new MemoryStream();
			request.Save(memStm);
			// Rewinds so the reader starts from the first byte written.
			memStm.Seek(0, SeekOrigin.Begin);

			var serilizer = new XmlSerializer(output.GetType());
			// Whitespace is ignored so indentation from SerializeObject does not reach the
			// deserializer as text.
			var settings = new XmlReaderSettings { IgnoreWhitespace = true };

			object result;
			using (var reader = XmlReader.Create(memStm, settings))
			{
				result = serilizer.Deserialize(reader);
			}
			memStm.Dispose();

			return result;
		}

		public static XDocument SerializeObject(object request)
		{
			var serializer = new XmlSerializer(request.GetType());

			// xDoc is still empty in the loops below, so they remove nothing; the result comes
			// from parsing the serializer output.
			var xDoc = new XDocument();
			// Writes without a BOM or XML declaration, indented.
			var settings = new XmlWriterSettings()
			{
				Indent = true,
				Encoding = new UTF8Encoding(false),
				OmitXmlDeclaration = true
			};

			using (var stringWriter = new StringWriter())
			{
				using (var writer = XmlWriter.Create(stringWriter, settings))
				{
					foreach (var node in xDoc.Elements())
					{
						node.Attributes().Where(a => a.IsNamespaceDeclaration).Remove();
					}

					foreach (var node in xDoc.Elements())
					{
						node.Attributes().Where(a => a.Name == "type").Remove();
					}

					foreach (var node in xDoc.Elements())
					{
						node.Attributes().Where(a => a.Value == "http://www.w3.org/2001/XMLSchema-instance").Remove();
					}

					var systemXmlSerializer = new XmlSerializer(request.GetType());
					systemXmlSerializer.Serialize(writer, request);

					// Parsed before the writer is disposed; XDocument.Parse fails on empty or
					// truncated text, so this depends on the serializer having written a complete
					// document here.
					xDoc = XDocument.Parse(stringWriter.ToString());
				}
			}
			return xDoc;
		}
	}
}
