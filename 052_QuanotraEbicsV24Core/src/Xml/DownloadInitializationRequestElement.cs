/*
 * Builds the first request of a download transaction. The static header carries host, nonce,
 * partner, product, user, timestamp, order details and the bank's key digests; the mutable header
 * is marked "Initialisation" and the body is empty. FDL orders carry a file format taken from the
 * FORMAT session parameter, the date range, an optional TEST parameter and a new order id from the
 * partner. Other order types use standard parameters and no order id. The result is serialized
 * into Document.
 */
using System;
using Quanotra.Ebics.Core;
using Quanotra.Ebics.Core.Client;
using Quanotra.Ebics.Core.Interfaces.Xsd;
using Quanotra.Ebics.Core.Interfaces;
using Quanotra.Ebics.V24.Core.Defaults;

namespace Quanotra.Ebics.V24.Core.Xml
{
    public class DownloadInitializationRequestElement : InitializationRequestElement
    {
        private DateTime startRange;
        private DateTime endRange;

        /// <summary>
        /// The element name is the order type name plus a random suffix.
        /// </summary>
        public DownloadInitializationRequestElement(EbicsCoreSession session, OrderType type, DateTime startRange, DateTime endRange) : base(session, type, GenerateName(type))
        {
            this.startRange = startRange;
            this.endRange = endRange;
        }


        public override void BuildInitialization()
        {
            var orderDetailsOrderType = EbicsXmlFactory.CreateOrderType(Type.ToString());
            
            StaticHeaderOrderDetailsType orderDetailsType;
            if (Type.Equals(OrderType.FDL))
            {
                // FORMAT comes from the session's parameters and is null when it was never added.
                var fileFormatType = EbicsXmlFactory.CreateFileFormatType(this.Configuration.Settings.CountryCode, this.Session.GetSessionParam("FORMAT"));
                var parameters = EbicsXmlFactory.CreateFDLOrderParamsType(fileFormatType);
                var dateRange = EbicsXmlFactory.CreateDateRange(startRange, endRange);
                parameters.DateRange = dateRange;
                // Convert.ToBoolean gives false for null, true for "true" in any case and throws
                // FormatException for other text; so a TEST value of "true" adds the parameter
                // TEST=TRUE.
                if (Convert.ToBoolean(this.Session.GetSessionParam("TEST")))
                {
                    var paramValue = EbicsXmlFactory.CreateValue("String", "TRUE");
                    var parameter = EbicsXmlFactory.CreateParameter("TEST", paramValue);
                    parameters.Parameter = new Parameter[] { parameter };
                }
                // Only FDL consumes an order id from the partner.
                orderDetailsType = EbicsXmlFactory.CreateStaticHeaderOrderDetailsType(Session.Partner.NextOrderId(), OrderAttribute.DZHNN, orderDetailsOrderType, parameters);
            }
            else
            {
                var parameters = EbicsXmlFactory.CreateStandardOrderParamsType();
                orderDetailsType = EbicsXmlFactory.CreateStaticHeaderOrderDetailsType(null, OrderAttribute.DZHNN, orderDetailsOrderType, parameters);
            }

            MutableHeaderType mutableHeader = EbicsXmlFactory.CreateMutableHeaderType("Initialisation", null);
            StaticHeaderTypeProduct product = EbicsXmlFactory.CreateProduct(this.Product.Language, this.Product.ProductName);
            // The digests are hex strings decoded here, so the bank's digests must already be set,
            // for example through the session constructor's bankKeys or an HPB exchange.
            var bankPubKeyDigestsAuth = EbicsXmlFactory.CreateAuthentication(base.Configuration.Settings.AuthenticationVersion, "http://www.w3.org/2001/04/xmlenc#sha256", DecodeHex(Session.Bank.X002Digest));
            var bankPubKeyDigestsE = EbicsXmlFactory.CreateEncryption(base.Configuration.Settings.EncryptionVersion, "http://www.w3.org/2001/04/xmlenc#sha256", DecodeHex(Session.Bank.E002Digest));
            var bankPubKeyDigests = EbicsXmlFactory.CreateBankPubKeyDigests(bankPubKeyDigestsAuth, bankPubKeyDigestsE);

            // The timestamp is taken from DateTime.Now, which is local time.
            var staticHeader = EbicsXmlFactory.CreateStaticHeaderType(Session.BankID, nonce, Session.Partner.PartnerId, product, Session.User.SecurityMedium, Session.User.UserId, DateTime.Now, orderDetailsType, bankPubKeyDigests);

            var header = EbicsXmlFactory.CreateEbicsRequestHeader(true, mutableHeader, staticHeader);
            var body = EbicsXmlFactory.CreateEbicsRequestBody();
            var ebicsRequest = EbicsXmlFactory.CreateEbicsRequest(base.Configuration.Settings.Revision, base.Configuration.Settings.Version, header, body);

            base.Document = base.SerializeObject(ebicsRequest);
        }

    }
}
