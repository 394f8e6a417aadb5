// Stand-in for the B2B e-invoicing service that YellowConnection talks to: keeps invoices, process protocols and registrations in a folder on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using LocalServices;

namespace B2BServer
{
    /// <summary>
    /// Every account (biller or e-bill account ID) has three boxes under &lt;folder&gt;/&lt;account&gt;:
    /// "invoices" (delivered to that payer), "protocols" (one per upload of that biller) and
    /// "registrations" (payer registrations, placed there by hand). Each box holds "new" files and
    /// "archive" files; fetching new files moves them to the archive.
    /// Requests: POST /upload?account=, GET /list?box=&amp;account=&amp;archive=,
    /// GET /get?box=&amp;account=&amp;archive=&amp;date=yyyy-MM-dd or &amp;name=, each with login= and password=.
    /// </summary>
    public class Server : LocalService
    {
        readonly string folder;
        readonly string login;
        readonly string password;

        public Server(string folder, int port, string login, string password) : base (port)
        {
            this.folder = folder;
            this.login = login;
            this.password = password;
        }

        /// <summary>
        /// Usage: B2BServer.exe &lt;folder&gt; &lt;port&gt; &lt;login&gt; &lt;password&gt;
        /// </summary>
        static void Main(string[] args)
        {
            LocalService.Serve (new Server (args[0], int.Parse (args[1]), args[2], args[3]), "B2BServer", args);
        }

        protected override (int Status, string Text) Answer(HttpListenerRequest request)
        {
            try
            {
                return (200, this.Handle (request).ToString ());
            }
            catch (Exception e)
            {
                return (e is UnauthorizedAccessException ? 401 : 400, e.Message);
            }
        }

        XElement Handle(HttpListenerRequest request)
        {
            var query = request.QueryString;
            if (query["login"] != this.login || query["password"] != this.password)
            {
                throw new UnauthorizedAccessException ("Login refused");
            }
            var account = Server.CheckName (query["account"]);
            var archive = query["archive"] == "true";

            switch (request.Url.AbsolutePath)
            {
                case "/upload":
                    return this.Upload (account, XDocument.Load (request.InputStream).Root.Elements ("File").ToList ());

                case "/list":
                    return new XElement ("Files", this.Find (query["box"], account, archive)
                        .Select (x => new XElement ("File", new XAttribute ("Name", Path.GetFileName (x)), new XAttribute ("Date", Server.DateOf (x)))));

                case "/get":
                    var files = this.Find (query["box"], account, archive)
                        .Where (x => query["name"] != null ? Path.GetFileName (x) == query["name"] : Server.DateOf (x) == query["date"]).ToList ();
                    var result = new XElement ("Files", files.Select (x => this.Download (query["box"], account, x)));
                    foreach (var file in files.Where (x => Path.GetFileName (Path.GetDirectoryName (x)) == "new"))
                    {
                        var target = this.BoxPath (query["box"], account, "archive");
                        Directory.CreateDirectory (target);
                        File.Delete (Path.Combine (target, Path.GetFileName (file)));
                        File.Move (file, Path.Combine (target, Path.GetFileName (file)));
                    }
                    return result;
            }
            throw new NotSupportedException ("Unknown request " + request.Url.AbsolutePath);
        }

        /// <summary>
        /// An invoice XML names its biller (BillerID) and payer (eBillAccountID); it is delivered to
        /// the payer's invoices box with its SHA-256 digest. A PDF goes with the XML of the same base
        /// name. The biller gets a process protocol; the failed file names are answered.
        /// </summary>
        XElement Upload(string biller, List<XElement> files)
        {
            var payers = new Dictionary<string, string> ();
            var protocol = new XElement ("ProcessProtocol", new XAttribute ("Biller", biller), new XAttribute ("Date", DateTime.Now.ToString ("s")));
            var failed = new XElement ("Failed");

            foreach (var file in files.OrderBy (x => Path.GetExtension ((string) x.Attribute ("Name")) == ".pdf"))
            {
                var name = Server.CheckName ((string) file.Attribute ("Name"));
                var data = Convert.FromBase64String (file.Value);
                var baseName = Path.GetFileNameWithoutExtension (name);
                string error = null;
                string payer = null;

                if (name.EndsWith (".xml", StringComparison.OrdinalIgnoreCase))
                {
                    var values = Server.ReadValues (data, "BillerID", "eBillAccountID");
                    error = values == null ? "Not well-formed XML" : values["BillerID"] != biller ? "BillerID is not " + biller : null;
                    payer = values?["eBillAccountID"];
                    error = error ?? (string.IsNullOrEmpty (payer) ? "eBillAccountID is missing" : null);
                    if (error == null)
                    {
                        payers[baseName] = payer;
                    }
                }
                else if (!payers.TryGetValue (baseName, out payer))
                {
                    error = "No invoice XML for " + name;
                }
                else if (!Encoding.ASCII.GetString (data, 0, Math.Min (4, data.Length)).Equals ("%PDF"))
                {
                    error = "Not a PDF document";
                }

                if (error == null)
                {
                    var box = this.BoxPath ("invoices", Server.CheckName (payer), "new");
                    Directory.CreateDirectory (box);
                    File.WriteAllBytes (Path.Combine (box, name), data);
                    File.WriteAllText (Path.Combine (box, "..", name + ".sha256"), Server.Digest (data));
                }
                else
                {
                    failed.Add (new XElement ("File", new XAttribute ("Name", name)));
                }
                protocol.Add (new XElement ("File", new XAttribute ("Name", name), new XAttribute ("Status", error == null ? "OK" : "Error"), error));
            }

            var protocols = this.BoxPath ("protocols", biller, "new");
            Directory.CreateDirectory (protocols);
            protocol.Save (Path.Combine (protocols, DateTime.Now.ToString ("yyyyMMddHHmmssfff") + "_protocol.xml"));
            return failed;
        }

        /// <summary>
        /// An invoice XML is handed out as "&lt;name&gt;_sig.xml", carrying the check of its digest
        /// against the one kept at delivery.
        /// </summary>
        XElement Download(string box, string account, string path)
        {
            var data = File.ReadAllBytes (path);
            var name = Path.GetFileName (path);
            if (box == "invoices" && name.EndsWith (".xml"))
            {
                var digest = Path.Combine (this.BoxPath (box, account, ""), name + ".sha256");
                var state = File.Exists (digest) && File.ReadAllText (digest) == Server.Digest (data) ? "ok" : "failed";
                name = Path.GetFileNameWithoutExtension (name) + "_sig.xml";
                data = Encoding.UTF8.GetBytes ($"<SignedInvoice><Verification State=\"{state}\">SHA-256</Verification><Invoice>{Encoding.UTF8.GetString (data)}</Invoice></SignedInvoice>");
            }
            return new XElement ("File", new XAttribute ("Name", name), new XAttribute ("Date", Server.DateOf (path)), Convert.ToBase64String (data));
        }

        IEnumerable<string> Find(string box, string account, bool archive)
        {
            return (archive ? new[] { "new", "archive" } : new[] { "new" })
                .Select (x => this.BoxPath (box, account, x))
                .Where (Directory.Exists)
                .SelectMany (Directory.GetFiles)
                .OrderBy (Path.GetFileName);
        }

        string BoxPath(string box, string account, string state)
        {
            if (box != "invoices" && box != "protocols" && box != "registrations")
            {
                throw new ArgumentException ("Unknown box " + box);
            }
            return Path.Combine (this.folder, account, box, state);
        }

        /// <summary>
        /// Reads the first value of each element name from an XML file that may hold several roots.
        /// Returns null when the text is not well-formed.
        /// </summary>
        static Dictionary<string, string> ReadValues(byte[] data, params string[] names)
        {
            var values = names.ToDictionary (x => x, x => (string) null);
            try
            {
                using (var reader = XmlReader.Create (new StreamReader (new MemoryStream (data), Encoding.GetEncoding ("iso-8859-1")), new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment }))
                {
                    reader.Read ();
                    while (!reader.EOF)
                    {
                        if (reader.NodeType == XmlNodeType.Element && values.ContainsKey (reader.LocalName) && values[reader.LocalName] == null)
                        {
                            values[reader.LocalName] = reader.ReadElementContentAsString ();
                        }
                        else
                        {
                            reader.Read ();
                        }
                    }
                }
            }
            catch (XmlException)
            {
                return null;
            }
            return values;
        }

        static string CheckName(string name)
        {
            if (string.IsNullOrEmpty (name) || name != Path.GetFileName (name) || name.StartsWith ("."))
            {
                throw new ArgumentException ("Invalid name " + name);
            }
            return name;
        }

        static string DateOf(string path) => File.GetLastWriteTime (path).ToString ("yyyy-MM-dd");

        static string Digest(byte[] data)
        {
            using (var sha = SHA256.Create ())
            {
                return Convert.ToBase64String (sha.ComputeHash (data));
            }
        }
    }
}
