/*
 * Reads a downloaded shipment and reports whether the service accepted the referenced document.
 * Two reply shapes are recognised: a CONTRL message and a CONFIRMATION message. Each maps "OK" to
 * PayNetStatus.Ok and anything else to Error. Each also copies the referenced IC-Ref and any error
 * code, text and position, which stay null when absent.
 */
using System.IO;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Quanotra.PayNetTool
{
    public static class PayNetManager
    {
        public static PayNetShipmentStatus GetShipmentStatus(string path)
        {
            // For "Paynet-123.Shipment.xml" the extension is dropped first and then ".Shipment",
            // leaving "Paynet-123" as the shipment ID.
            var shipmentID = Path.GetFileNameWithoutExtension(path).Replace(".Shipment", "");
            var xml = XDocument.Load(path);

            return GetShipmentStatus(shipmentID, xml);
        }

        public static PayNetShipmentStatus GetShipmentStatus(string shipmentID, XDocument xml)
        {
            if (xml.XPathSelectElement("XML-FSCM-CONTRL-2003A/CONTRL") != null)
            {
                var actionCode = xml.XPathSelectElement("XML-FSCM-CONTRL-2003A/CONTRL").Attribute("Action-Code").Value;
                var icRef = xml.XPathSelectElement("XML-FSCM-CONTRL-2003A/CONTRL/IC-Ref").ToValue();
                var errorCode = xml.XPathSelectElement("XML-FSCM-CONTRL-2003A/CONTRL/ERROR-INFO/Error-Code").ToValue();
                var errorText = xml.XPathSelectElement("XML-FSCM-CONTRL-2003A/CONTRL/ERROR-INFO/Error-Text").ToValue();
                var errorPOS = xml.XPathSelectElement("XML-FSCM-CONTRL-2003A/CONTRL/ERROR-INFO/POSITION").ToValue();

                return new PayNetShipmentStatus()
                {
                    StatusCode = (actionCode == "OK" ? PayNetStatus.Ok : PayNetStatus.Error),
                    DocumentID = icRef,
                    ErrorCode = errorCode,
                    ErrorText = errorText,
                    ErrorPos = errorPOS,
                    ShipmentID = shipmentID,
                };
            }

            // This is checked only when no CONTRL element exists, so a document holding both is
            // read as CONTRL.
            var confirmation = xml.XPathSelectElement("XML-FSCM-CONFIRMATION-2003A/CONFIRMATION/CONFIRMATION-STATUS");

            if (confirmation != null)
            {
                var statusCode = confirmation.XPathSelectElement("MESSAGE-STATUS").Attribute("Status-Code").Value;
                var icRef = confirmation.XPathSelectElement("ORIGINAL-MESSAGE/IC-Ref").ToValue();
                var errorCode = confirmation.XPathSelectElement("MESSAGE-STATUS/ERROR-INFO/Error-Code").ToValue();
                var errorText = confirmation.XPathSelectElement("MESSAGE-STATUS/ERROR-INFO/Error-Text").ToValue();
                var errorPOS = confirmation.XPathSelectElement("MESSAGE-STATUS/ERROR-INFO/POSITION").ToValue();

                return new PayNetShipmentStatus()
                {
                    StatusCode = (statusCode == "OK" ? PayNetStatus.Ok : PayNetStatus.Error),
                    DocumentID = icRef,
                    ErrorCode = errorCode,
                    ErrorText = errorText,
                    ErrorPos = errorPOS,
                    ShipmentID = shipmentID,
                };
            }

            // Any other document shape is rejected rather than reported as a status.
            throw new System.InvalidOperationException("Cannot interpret shipment");
        }

        /// <summary>
        /// Lets optional elements read as null instead of throwing on a missing node.
        /// </summary>
        public static string ToValue(this XElement xml)
        {
            if (xml == null)
            {
                return null;
            }
            return xml.Value;
        }
    }
}
