// Stand-in for the Paynet document web service (SOAP, DWS): keeps shipments in a folder on this machine.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using LocalServices;
using System.Xml.Linq;

namespace PayNetServer
{
    /// <summary>
    /// Answers takeShipment, getShipmentList, getShipmentContent and confirmShipmentReceipt for one
    /// account. An uploaded shipment is kept in &lt;folder&gt;/taken and answered by a CONTRL reply
    /// shipment in &lt;folder&gt;/ready, which moves to &lt;folder&gt;/confirmed once its receipt is confirmed.
    /// </summary>
    public class Server : LocalService
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace Ns = "urn:paynet:dws";

        readonly string folder;
        readonly string user;
        readonly string password;

        public Server(string folder, int port, string user, string password) : base (port)
        {
            this.folder = folder;
            this.user = user;
            this.password = password;
            foreach (var box in new[] { "taken", "ready", "confirmed" })
            {
                Directory.CreateDirectory (Path.Combine (folder, box));
            }
        }

        /// <summary>
        /// Usage: PayNetServer.exe &lt;folder&gt; &lt;port&gt; &lt;user&gt; &lt;password&gt;
        /// </summary>
        static void Main(string[] args)
        {
            LocalService.Serve (new Server (args[0], int.Parse (args[1]), args[2], args[3]), "PayNetServer", args);
        }

        protected override (int Status, string Text) Answer(HttpListenerRequest request)
        {
            XElement answer;
            int status = 200;
            try
            {
                answer = this.Handle (XDocument.Load (request.InputStream).Root.Element (Soap + "Body").Elements ().First ());
            }
            catch (Exception e)
            {
                status = 500;
                answer = new XElement (Soap + "Fault",
                    new XElement ("faultcode", "soap:Client"),
                    new XElement ("faultstring", e.Message),
                    new XElement ("detail", new XElement (Ns + "Error", e.Message)));
            }

            var envelope = new XElement (Soap + "Envelope", new XAttribute (XNamespace.Xmlns + "soap", Soap.NamespaceName),
                new XElement (Soap + "Body", answer));
            return (status, envelope.ToString (SaveOptions.DisableFormatting));
        }

        XElement Handle(XElement request)
        {
            var authorization = request.Element (Ns + "Authorization");
            if ((string) authorization?.Element (Ns + "UserName") != this.user || (string) authorization?.Element (Ns + "Password") != this.password)
            {
                throw new UnauthorizedAccessException ("Authorization failed: unknown user or wrong password");
            }

            switch (request.Name.LocalName)
            {
                case "ShipmentDeliveryMsg":
                    var data = Convert.FromBase64String ((string) request.Element (Ns + "Content").Element (Ns + "Value"));
                    var id = Server.NewShipmentId ();
                    File.WriteAllBytes (this.BoxPath ("taken", id), data);
                    File.WriteAllText (this.BoxPath ("ready", Server.NewShipmentId ()), Server.CreateReply (data).ToString (), Encoding.GetEncoding ("iso-8859-1"));
                    return Server.Shipment ("ShipmentResponse", id, "Submitted");

                case "ShipmentListMsg":
                    var states = request.Elements (Ns + "ShipmentState").Select (x => x.Value).ToList ();
                    var list = new XElement (Ns + "ShipmentListResponse");
                    if (states.Count == 0 || states.Contains ("ReadyForSending"))
                    {
                        list.Add (Directory.GetFiles (Path.Combine (this.folder, "ready"), "*.xml").OrderBy (x => x)
                            .Select (x => Server.Shipment ("Shipment", Path.GetFileNameWithoutExtension (x), "ReadyForSending")));
                    }
                    return list;

                case "ShipmentContentMsg":
                    var contentId = this.ShipmentId (request);
                    var path = new[] { "ready", "confirmed" }.Select (box => this.BoxPath (box, contentId)).FirstOrDefault (File.Exists)
                        ?? throw new FileNotFoundException ("Unknown shipment " + contentId);
                    return new XElement (Ns + "ShipmentContentResponse",
                        new XElement (Ns + "ShipmentID", contentId),
                        new XElement (Ns + "Content", new XElement (Ns + "Value", Convert.ToBase64String (File.ReadAllBytes (path)))));

                case "ShipmentConfirmationMsg":
                    var confirmedId = this.ShipmentId (request);
                    if (!File.Exists (this.BoxPath ("ready", confirmedId)))
                    {
                        throw new FileNotFoundException ("No shipment ready for sending with ID " + confirmedId);
                    }
                    File.Move (this.BoxPath ("ready", confirmedId), this.BoxPath ("confirmed", confirmedId));
                    return Server.Shipment ("ShipmentConfirmationResponse", confirmedId, "Confirmed");
            }

            throw new NotSupportedException ("Unknown operation " + request.Name.LocalName);
        }

        /// <summary>
        /// The CONTRL reply accepts a well-formed invoice that names its interchange, sender and
        /// attachment, and rejects any other shipment with the reason.
        /// </summary>
        static XElement CreateReply(byte[] data)
        {
            string icRef = null;
            string error;
            try
            {
                var invoice = XDocument.Load (new MemoryStream (data)).Root;
                icRef = (string) invoice.Element ("INTERCHANGE")?.Element ("IC-Ref");
                var missing = new[] { "INTERCHANGE/IC-Ref", "INTERCHANGE/IC-SENDER/Pid", "INVOICE/Back-Pack-Container" }
                    .FirstOrDefault (x => string.IsNullOrEmpty ((string) x.Split ('/').Aggregate (invoice, (e, name) => e?.Element (name))));
                error = invoice.Name != "XML-FSCM-INVOICE-2003A" ? "Unknown document " + invoice.Name : missing == null ? null : "Missing " + missing;
            }
            catch (System.Xml.XmlException e)
            {
                error = e.Message;
            }

            var contrl = new XElement ("CONTRL", new XAttribute ("Action-Code", error == null ? "OK" : "REJ"), new XElement ("IC-Ref", icRef));
            if (error != null)
            {
                contrl.Add (new XElement ("ERROR-INFO", new XElement ("Error-Code", "400"), new XElement ("Error-Text", error)));
            }
            return new XElement ("XML-FSCM-CONTRL-2003A", contrl);
        }

        static XElement Shipment(string name, string id, string state)
        {
            return new XElement (Ns + name, new XElement (Ns + "ShipmentID", id), new XElement (Ns + "ShipmentState", state));
        }

        static string NewShipmentId()
        {
            lock (typeof (Server))
            {
                System.Threading.Thread.Sleep (2);
                return DateTime.UtcNow.ToString ("yyyyMMddHHmmssfff");
            }
        }

        string ShipmentId(XElement request)
        {
            var id = (string) request.Element (Ns + "ShipmentID");
            if (string.IsNullOrEmpty (id) || id.Any (c => !char.IsDigit (c)))
            {
                throw new ArgumentException ("Invalid shipment ID " + id);
            }
            return id;
        }

        string BoxPath(string box, string id) => Path.Combine (this.folder, box, id + ".xml");
    }
}
