/*
 * Shared fixture for the e-invoicing tool tests. On first use a static constructor points the
 * tool's settings at local servers and starts them, all under one temporary folder per run. Tests
 * then create their own subfolders, write invoice files in the shape the tool reads, and run code
 * that may show message boxes through a helper that closes those boxes.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Quanotra.Tests
{
    /// <summary>
    /// The two e-invoicing stand-ins on the ports of App.config, each with one account, keeping
    /// their files under <see cref="Folder"/>; and Cresus invoice files to send them.
    /// </summary>
    public static class TestServices
    {
        public const string User = "alice";
        public const string Password = "secret";

        /// <summary>
        /// One folder per test run, named with a new GUID, so runs do not share server files.
        /// </summary>
        public static readonly string Folder = Path.Combine (Path.GetTempPath (), "quanotra-einvoice-" + Guid.NewGuid ().ToString ("N"));

        /// <summary>
        /// Mono reads the settings of the program's own config file only, so the Paynet URLs are
        /// pointed at the stand-in here.
        /// </summary>
        static TestServices()
        {
            // The URL comes from the test's own App.config. It is copied into the tool's settings
            // object, which is fetched by reflection through its type name and Default property.
            var payNetUrl = System.Configuration.ConfigurationManager.AppSettings["PayNetUrl"];
            var settings = (System.Configuration.ApplicationSettingsBase) typeof (Quanotra.PayNetTool.PayNetClient).Assembly
                .GetType ("Quanotra.PayNetTool.Properties.Settings").GetProperty ("Default").GetValue (null);
            // Both the live and the test URL are redirected, so either mode of the tool reaches
            // the local server.
            settings["PayNetUrl"] = payNetUrl;
            settings["PayNetTestUrl"] = payNetUrl;
            // The server keeps its files under Folder/paynet, listens on the port of the
            // configured URL and is given the one User and Password account.
            new PayNetServer.Server (Path.Combine (Folder, "paynet"), new Uri (payNetUrl).Port, User, Password).Start ();
            var b2bPort = new Uri (System.Configuration.ConfigurationManager.AppSettings["YellowConnection.B2B.Url"]).Port;
            new B2BServer.Server (Path.Combine (Folder, "b2b"), b2bPort, User, Password).Start ();
        }

        /// <summary>
        /// The body is empty: any call to it triggers the static constructor, which C# runs once
        /// before any static member is used.
        /// </summary>
        public static void Start()
        {
        }

        public static string NewFolder()
        {
            // A fresh GUID-named subfolder keeps each test's files apart from those of other
            // tests.
            var folder = Path.Combine (Folder, Guid.NewGuid ().ToString ("N"));
            Directory.CreateDirectory (folder);
            return folder;
        }

        /// <summary>
        /// Writes "&lt;folder&gt;/&lt;biller&gt;_&lt;transaction&gt;.xml" (and ".pdf") as Cresus exports
        /// them: the XML without declaration or single root. Returns the path without extension.
        /// </summary>
        public static string WriteInvoice(string folder, string biller, string transaction, string payer, bool withPdf = true)
        {
            var path = Path.Combine (folder, biller + "_" + transaction);
            // Written as ISO-8859-1, so Zürich is stored with a single-byte ü.
            File.WriteAllText (path + ".xml", $@"<Header><Sender>Cresus</Sender></Header>
<Body>
  <DeliveryInfo><BillerID>{biller}</BillerID><eBillAccountID>{payer}</eBillAccountID><DeliveryID>{transaction}</DeliveryID></DeliveryInfo>
  <Bill>
    <Header>
      <DocumentDate>2026-12-01</DocumentDate><DocumentID>{transaction}</DocumentID><Currency>CHF</Currency>
      <SenderParty><PartyType><Address><CompanyName>Biller SA</CompanyName><Address1>Rue du Lac 1</Address1><ZIP>1400</ZIP><City>Yverdon</City><Country>Suisse</Country></Address><TaxID>CHE-102.355.637 MWST</TaxID></PartyType></SenderParty>
      <ReceiverParty><PartyType><Address><CompanyName>Payer AG</CompanyName><Address1>Bahnhofstrasse 2</Address1><ZIP>8000</ZIP><City>Zürich</City></Address></PartyType></ReceiverParty>
      <PaymentInformation><PaymentDueDate>2026-12-31</PaymentDueDate><ESR><ESRReferenceNumber>210000000003139471430009017</ESRReferenceNumber><ESRCustomerNumber>01-12593-3</ESRCustomerNumber></ESR></PaymentInformation>
    </Header>
    <Summary>
      <TotalAmountExclusiveTax>100.00</TotalAmountExclusiveTax><TotalAmountInclusiveTax>107.70</TotalAmountInclusiveTax>
      <Tax><TaxDetail><Rate>7.7</Rate><Amount>7.70</Amount><BaseAmountExclusiveTax>100.00</BaseAmountExclusiveTax></TaxDetail></Tax>
    </Summary>
  </Bill>
</Body>
", System.Text.Encoding.GetEncoding ("iso-8859-1"));
            // Tests pass withPdf false to produce an invoice whose upload fails.
            if (withPdf)
            {
                File.WriteAllText (path + ".pdf", "%PDF-1.4\n%%EOF\n");
            }
            return path;
        }

        /// <summary>
        /// Runs the action while closing every message box it opens; returns the captions shown.
        /// </summary>
        public static string[] ClosingMessageBoxes(Action action)
        {
            var captions = new System.Collections.Concurrent.ConcurrentQueue<string> ();
            var done = false;
            // Polls every 200 ms for open forms whose type is named MessageBoxForm, because a
            // modal box blocks the thread running the action.
            var closer = new Thread (() =>
            {
                while (!Volatile.Read (ref done))
                {
                    foreach (var box in Application.OpenForms.Cast<Form> ().Where (x => x.GetType ().Name == "MessageBoxForm").ToArray ())
                    {
                        // Close must run on the thread that owns the form, so it is posted with
                        // BeginInvoke; the caption is recorded just before closing.
                        box.BeginInvoke ((Action) (() => { captions.Enqueue (box.Text); box.Close (); }));
                    }
                    Thread.Sleep (200);
                }
            });
            closer.Start ();
            try
            {
                action ();
            }
            finally
            {
                // The flag is set in finally so the poller stops even when the action throws; Join
                // waits for its last pass.
                Volatile.Write (ref done, true);
                closer.Join ();
            }
            return captions.ToArray ();
        }
    }
}
