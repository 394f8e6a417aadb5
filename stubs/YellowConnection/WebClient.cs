// Stand-in for the YellowConnection B2B client library: a small client of stubs/B2BServer (URL from appSettings "YellowConnection.B2B.Url").
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using YellowConnection.YellowWorld.B2B;

namespace YellowConnection.B2B
{
    public enum InvoiceSource
    {
        UsePacketFileNames,
        UseCresusOneFileName,
    }

    public class Invoice
    {
        public string FileName { get; set; }
        public byte[] Data { get; set; }
    }

    public class DownloadFile
    {
        public string FileName { get; set; }
        public byte[] Data { get; set; }
    }

    public class WebClient
    {
        public WebClient(string login, string password, string billerID)
        {
            this.login = login;
            this.password = password;
            this.BillerID = billerID;
        }

        public string BillerID { get; }

        public List<Invoice> CreateInvoiceList(InvoiceSource source, string[] paths)
        {
            var invoices = new List<Invoice> ();
            foreach (var path in paths)
            {
                this.CreateInvoice (invoices, path, source);
            }
            return invoices;
        }

        public void CreateInvoice(List<Invoice> invoices, string path, InvoiceSource source)
        {
            invoices.Add (new Invoice { FileName = Path.GetFileName (path), Data = File.ReadAllBytes (path) });
        }

        /// <summary>
        /// Returns the names of the files the service refused.
        /// </summary>
        public string[] UploadInvoice(List<Invoice> invoices)
        {
            var body = new XElement ("Files", invoices.Select (x => new XElement ("File", new XAttribute ("Name", x.FileName), Convert.ToBase64String (x.Data))));
            return this.Call ("upload", this.BillerID, null, body).Elements ("File").Select (x => (string) x.Attribute ("Name")).ToArray ();
        }

        public Report[] GetInvoiceListOfIds(string eBillAccountID, bool archive)
        {
            return this.List ("invoices", eBillAccountID, archive).Select (x =>
            {
                var name = Path.GetFileNameWithoutExtension (x.FileName);
                var separator = name.IndexOf ('_');
                return new Report
                {
                    DeliveryDate = x.Date,
                    BillerId = separator < 0 ? "" : name.Substring (0, separator),
                    TransactionId = name.Substring (separator + 1),
                    FileType = WebClient.FileTypeOf (x.FileName),
                };
            }).ToArray ();
        }

        public DownloadFile GetPayerInvoiceById(string eBillAccountID, string billerID, string transactionID, string fileType)
        {
            var name = (billerID == "" ? "" : billerID + "_") + transactionID + (fileType == "PDF" ? ".pdf" : ".xml");
            return this.Get ("invoices", eBillAccountID, true, "name=" + Uri.EscapeDataString (name)).FirstOrDefault () ?? new DownloadFile ();
        }

        public DeliveryInfo[] GetInvoiceList(string billerID, bool archive)
        {
            return this.List ("invoices", billerID, archive)
                .GroupBy (x => new { x.Date, FileType = WebClient.FileTypeOf (x.FileName) })
                .Select (x => new DeliveryInfo { DeliveryDate = x.Key.Date, FileType = x.Key.FileType, Count = x.Count () })
                .ToArray ();
        }

        public DownloadFile[] GetInvoice(string billerID, DateTime deliveryDate, bool archive)
        {
            return this.Get ("invoices", billerID, archive, "date=" + deliveryDate.ToString ("yyyy-MM-dd"));
        }

        public ProcessInfo[] GetProcessProtocolList(string billerID, bool archive) => this.Infos ("protocols", billerID, archive);

        public DownloadFile[] GetProcessProtocol(string billerID, DateTime creationDate, bool archive)
        {
            return this.Get ("protocols", billerID, archive, "date=" + creationDate.ToString ("yyyy-MM-dd"));
        }

        public ProcessInfo[] GetRegistrationList(string billerID, bool archive) => this.Infos ("registrations", billerID, archive);

        public DownloadFile[] GetRegistration(string billerID, DateTime creationDate, bool archive)
        {
            return this.Get ("registrations", billerID, archive, "date=" + creationDate.ToString ("yyyy-MM-dd"));
        }

        private ProcessInfo[] Infos(string box, string account, bool archive)
        {
            return this.List (box, account, archive)
                .GroupBy (x => new { x.Date, FileType = Path.GetExtension (x.FileName).TrimStart ('.').ToUpperInvariant () })
                .Select (x => new ProcessInfo { CreationDate = x.Key.Date, FileType = x.Key.FileType })
                .ToArray ();
        }

        private IEnumerable<(string FileName, DateTime Date)> List(string box, string account, bool archive)
        {
            return this.Call ("list", account, $"box={box}&archive={archive.ToString ().ToLowerInvariant ()}", null)
                .Elements ("File").Select (x => ((string) x.Attribute ("Name"), DateTime.Parse ((string) x.Attribute ("Date"))));
        }

        /// <summary>
        /// Without archive, only new files come back; the service then moves them to its archive.
        /// </summary>
        private DownloadFile[] Get(string box, string account, bool archive, string filter)
        {
            return this.Call ("get", account, $"box={box}&archive={archive.ToString ().ToLowerInvariant ()}&{filter}", null)
                .Elements ("File").Select (x => new DownloadFile { FileName = (string) x.Attribute ("Name"), Data = Convert.FromBase64String (x.Value) }).ToArray ();
        }

        private XElement Call(string operation, string account, string query, XElement body)
        {
            var url = (ConfigurationManager.AppSettings["YellowConnection.B2B.Url"] ?? "http://127.0.0.1:8751/").TrimEnd ('/')
                + $"/{operation}?login={Uri.EscapeDataString (this.login)}&password={Uri.EscapeDataString (this.password)}&account={Uri.EscapeDataString (account)}&{query}";

            using (var client = new System.Net.WebClient ())
            {
                try
                {
                    var text = body == null ? client.DownloadString (url) : client.UploadString (url, body.ToString ());
                    return XElement.Parse (text);
                }
                catch (System.Net.WebException e) when (e.Response != null)
                {
                    using (var reader = new StreamReader (e.Response.GetResponseStream (), Encoding.UTF8))
                    {
                        throw new InvalidOperationException ("B2B service: " + reader.ReadToEnd (), e);
                    }
                }
            }
        }

        private static string FileTypeOf(string fileName)
        {
            return fileName.EndsWith (".pdf", StringComparison.OrdinalIgnoreCase) ? "PDF" : "RGXMLSIG";
        }

        private readonly string login;
        private readonly string password;
    }
}
