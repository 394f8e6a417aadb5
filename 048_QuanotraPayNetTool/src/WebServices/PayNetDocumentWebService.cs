/*
 * Talks to the Paynet document web service over SOAP in the document/literal, bare style. Each
 * proxy method puts one message object in the body and reads back one response element. Every
 * message carries an Authorization with the user name and password. takeShipment delivers Content
 * and returns the new Shipment with its ID and state. getShipmentList asks for the shipments in
 * the given states. getShipmentContent fetches the bytes of one shipment by its ID, and
 * confirmShipmentReceipt confirms that shipment. All the data types are plain classes that
 * XmlSerializer maps into the single service namespace.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Quanotra.PayNetTool.WebServices
{
    /// <summary>
    /// SOAP client proxy of the Paynet document web service (DWS).
    /// </summary>
    [WebServiceBinding(Name = "DWSBinding", Namespace = PayNetDocumentWebService.Namespace)]
    public class PayNetDocumentWebService : SoapHttpClientProtocol
    {
        /// <summary>
        /// This one namespace is shared by the binding, every message element, every response
        /// element and every data type.
        /// </summary>
        public const string Namespace = "urn:paynet:dws";

        /// <summary>
        /// The class itself sets no Url, so the Url inherited from SoapHttpClientProtocol must be
        /// set before any of these calls.
        /// </summary>
        [SoapDocumentMethod("takeShipment", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("ShipmentResponse", Namespace = Namespace)]
        public Shipment takeShipment([XmlElement(Namespace = Namespace)] ShipmentDeliveryMsg ShipmentDeliveryMsg)
        {
            // Invoke serializes the message as the whole SOAP body and returns the response parts
            // in an array. With the bare style the single result element is at index 0 and is cast
            // to the declared type.
            return (Shipment)this.Invoke("takeShipment", new object[] { ShipmentDeliveryMsg })[0];
        }

        [SoapDocumentMethod("getShipmentList", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("ShipmentListResponse", Namespace = Namespace)]
        public ShipmentList getShipmentList([XmlElement(Namespace = Namespace)] ShipmentListMsg ShipmentListMsg)
        {
            return (ShipmentList)this.Invoke("getShipmentList", new object[] { ShipmentListMsg })[0];
        }

        [SoapDocumentMethod("getShipmentContent", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("ShipmentContentResponse", Namespace = Namespace)]
        public ShipmentContent getShipmentContent([XmlElement(Namespace = Namespace)] ShipmentContentMsg ShipmentContentMsg)
        {
            return (ShipmentContent)this.Invoke("getShipmentContent", new object[] { ShipmentContentMsg })[0];
        }

        [SoapDocumentMethod("confirmShipmentReceipt", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("ShipmentConfirmationResponse", Namespace = Namespace)]
        public Shipment confirmShipmentReceipt([XmlElement(Namespace = Namespace)] ShipmentConfirmationMsg ShipmentConfirmationMsg)
        {
            return (Shipment)this.Invoke("confirmShipmentReceipt", new object[] { ShipmentConfirmationMsg })[0];
        }
    }

    [XmlType(Namespace = PayNetDocumentWebService.Namespace)]
    public class Authorization
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    [XmlType(Namespace = PayNetDocumentWebService.Namespace)]
    public class Content
    {
        /// <summary>
        /// Base64Binary makes the raw bytes travel as base64 text inside the XML element.
        /// </summary>
        [XmlElement(DataType = "base64Binary")]
        public byte[] Value { get; set; }
    }

    /// <summary>
    /// XmlSerializer writes enum values by member name, so these names must match the service's
    /// values exactly.
    /// </summary>
    [XmlType(Namespace = PayNetDocumentWebService.Namespace)]
    public enum ShipmentState
    {
        Submitted,
        ReadyForSending,
        Confirmed,
    }

    [XmlType(Namespace = PayNetDocumentWebService.Namespace)]
    public class Shipment
    {
        public string ShipmentID { get; set; }
        public ShipmentState ShipmentState { get; set; }
    }

    [XmlType(Namespace = PayNetDocumentWebService.Namespace)]
    public class ShipmentList
    {
        /// <summary>
        /// XmlElement flattens the array, so each Shipment appears as a repeated element directly
        /// under the response, with no wrapper element.
        /// </summary>
        [XmlElement("Shipment")]
        public Shipment[] Shipment { get; set; } = new Shipment[0];
    }

    [XmlType(Namespace = PayNetDocumentWebService.Namespace)]
    public class ShipmentContent
    {
        public string ShipmentID { get; set; }
        public Content Content { get; set; }
    }

    [XmlType(Namespace = PayNetDocumentWebService.Namespace)]
    public class ShipmentDeliveryMsg
    {
        public Authorization Authorization { get; set; }
        public Content Content { get; set; }
    }

    [XmlType(Namespace = PayNetDocumentWebService.Namespace)]
    public class ShipmentListMsg
    {
        public Authorization Authorization { get; set; }
        /// <summary>
        /// Each requested state becomes its own repeated ShipmentState element. For example,
        /// Submitted and Confirmed give two sibling elements.
        /// </summary>
        [XmlElement("ShipmentState")]
        public ShipmentState[] ShipmentStates { get; set; }
    }

    [XmlType(Namespace = PayNetDocumentWebService.Namespace)]
    public class ShipmentContentMsg
    {
        public Authorization Authorization { get; set; }
        public string ShipmentID { get; set; }
    }

    [XmlType(Namespace = PayNetDocumentWebService.Namespace)]
    public class ShipmentConfirmationMsg
    {
        public Authorization Authorization { get; set; }
        public string ShipmentID { get; set; }
    }
}
