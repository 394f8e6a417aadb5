/*
 * Talks to the document web service for one account. It can upload an invoice document, list
 * shipments waiting to be fetched, download one shipment's content and confirm its receipt. Every
 * public call builds its own proxy through GetWebService and sends a message carrying an
 * Authorization from CleanUserName and Password. The proxy is disposed when the call returns.
 * UserName and Password must be set before the first call, because the endpoint and the
 * credentials are both read from them at call time.
 */
using Quanotra.PayNetTool.WebServices;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Quanotra.PayNetTool
{
    public class PayNetClient
    {
        public PayNetClient(PayNetConfig config)
        {
            this.config = config;
        }

        public string UserName { get; set; }

        /// <summary>
        /// The actual value of the user name to be used for the Paynet API.
        /// The real user name may contain an extra prefix, for example for the test servers.
        /// </summary>
        public string CleanUserName
        {
            get
            {
                var cleanUserName = UserName;

                // Strips only a leading "TEST:": "TEST:abc" gives "abc", "abc" stays "abc", and
                // null is returned as null.
                if (cleanUserName != null && cleanUserName.StartsWith("TEST:"))
                {
                    cleanUserName = cleanUserName.Substring(5);
                }

                return cleanUserName;
            }
        }

        public string Password { get; set; }

        /// <summary>
        /// The XML string is sent as bytes in ISO-8859-1. The returned value is the shipment
        /// ID assigned by the service.
        /// </summary>
        public string Upload(string data)
        {
            using (var ws = GetWebService())
            {
                // The document text travels as ISO-8859-1 bytes (see CreateUploadMessage), and the
                // ShipmentID from the reply is the only value kept.
                return ws.takeShipment(CreateUploadMessage(data)).ShipmentID;
            }
        }

        public IEnumerable<string> GetReadyList()
        {
            using (var ws = GetWebService())
            {
                var response = ws.getShipmentList(CreateListMessage());
                // An absent reply and an absent shipment list both yield an empty sequence, so
                // callers can enumerate without a null check.
                if (response?.Shipment == null)
                {
                    return new string[0];
                }

                return response.Shipment.Select(x => x.ShipmentID);
            }
        }

        public byte[] Download(string shipmentID)
        {
            using (var ws = GetWebService())
            {
                var result = ws.getShipmentContent(CreateDownloadMessage(shipmentID));
                // A null reply becomes a null array, which the download loop in Program skips
                // without confirming.
                if (result == null)
                {
                    return null;
                }
                return result.Content.Value;
            }
        }

        public void ConfirmDownload(string shipmentID)
        {
            using (var ws = GetWebService())
            {
                // Receipt is confirmed in a separate call, and the download loop sends it only
                // after the content has been saved and parsed.
                var result = ws.confirmShipmentReceipt(CreateDownloadConfirmationMessage(shipmentID));
            }
        }

        /// <summary>
        /// The raw UserName, prefix included, picks the endpoint. GetAuthorization sends
        /// CleanUserName instead, so the service never receives the "TEST:" marker itself.
        /// </summary>
        private PayNetDocumentWebService GetWebService()
        {
            var ws = new PayNetDocumentWebService();

            // The correct URL to be used depends on the user name; for the test service,
            // the user name must be preceded by "TEST:", e.g. "TEST:xxx".

            if (UserName.StartsWith("TEST:"))
            {
                ws.Url = Properties.Settings.Default.PayNetTestUrl;
            }
            else
            {
                ws.Url = Properties.Settings.Default.PayNetUrl;
            }
            return ws;
        }

        private ShipmentDeliveryMsg CreateUploadMessage(string data)
        {
            // Characters that ISO-8859-1 cannot represent are replaced by the encoder's fallback,
            // a question mark, rather than raising an error.
            var msg = new ShipmentDeliveryMsg()
            {
                Authorization = GetAuthorization(),
                Content = new Content()
                {
                    Value = Program.IsoEncoding.GetBytes(data)
                },
            };

            return msg;
        }

        private ShipmentListMsg CreateListMessage()
        {
            var msg = new ShipmentListMsg()
            {
                Authorization = GetAuthorization(),
            };

            msg.ShipmentStates = new ShipmentState[] { ShipmentState.ReadyForSending, ShipmentState.Submitted};

            return msg;
        }

        private ShipmentContentMsg CreateDownloadMessage(string shipmentID)
        {
            var msg = new ShipmentContentMsg()
            {
                Authorization = GetAuthorization(),
                ShipmentID = shipmentID
            };

            return msg;
        }

        private ShipmentConfirmationMsg CreateDownloadConfirmationMessage(string shipmentID)
        {
            var msg = new ShipmentConfirmationMsg()
            {
                Authorization = GetAuthorization(),
                ShipmentID = shipmentID
            };

            return msg;
        }

        /// <summary>
        /// Builds a new Authorization for every message from the current property values, so a
        /// changed UserName or Password applies to the next call.
        /// </summary>
        private Authorization GetAuthorization()
        {
            var a = new Authorization()
            {
                UserName = CleanUserName,
                Password = Password
            };

            return a;
        }

        private readonly PayNetConfig config;
    }
}
