/*
 * End-to-end tests that run the YellowTool program in-process through its assembly entry point,
 * passing argument arrays as a command line would. They then check the files and logs the program
 * leaves behind. xUnit builds a new instance for each test, so the constructor starts TestServices
 * before every test, and TestServices supplies fresh folders and credentials. Run and LogOf wrap
 * RunProgram to collect either downloaded file names or log lines. Several tests call a list
 * command twice to show that fetched items drop out of the plain list and remain reachable through
 * the matching -archive command.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Quanotra.Tests;
using Quanotra.YellowTool.Dialogs;
using Xunit;

namespace Quanotra.YellowTool.Tests
{
    public class YellowToolTests
    {
        /// <summary>
        /// Computed once from local time; the list and download logs are expected to start each
        /// line with the date in this format.
        /// </summary>
        static readonly string Today = DateTime.Now.ToString ("yyyy-MM-dd");

        public YellowToolTests()
        {
            TestServices.Start ();
        }

        static void RunProgram(params string[] args)
        {
            // The whole args array is wrapped as the single argument of the entry point, which
            // takes a string[]. Exceptions thrown by the program come back wrapped in a
            // TargetInvocationException.
            typeof (AppEngine).Assembly.EntryPoint.Invoke (null, new object[] { args });
        }

        static string[] Run(params string[] args)
        {
            var folder = TestServices.NewFolder ();
            // Each "<out>" placeholder becomes the same new empty folder. The sorted file names
            // found there afterwards are returned, so an empty array means nothing was fetched.
            RunProgram (args.Select (x => x == "<out>" ? folder : x).ToArray ());
            return Directory.GetFiles (folder).Select (Path.GetFileName).OrderBy (x => x).ToArray ();
        }

        static string[] LogOf(params string[] args)
        {
            var log = Path.Combine (TestServices.NewFolder (), "list.log");
            // The log path goes last, after the caller's arguments; the commands used here write
            // one line per listed item into it.
            RunProgram (args.Concat (new[] { log }).ToArray ());
            return File.ReadAllLines (log);
        }

        static void Seed(string account, string box, string name)
        {
            // Files are planted under b2b/account/box/new in the shared test folder, and every
            // seeded file gets the same fixed registration body.
            var folder = Path.Combine (TestServices.Folder, "b2b", account, box, "new");
            Directory.CreateDirectory (folder);
            File.WriteAllText (Path.Combine (folder, name), "<Registration><eBillAccountID>41100000000000099</eBillAccountID></Registration>");
        }

        [Fact]
        public void MainFormExecuteRunsTheProcessProtocolList()
        {
            Seed ("41100000000000005", "protocols", "p1.xml");
            var prefix = TestServices.NewFolder ();
            // A background thread, so that a failing test can't keep the test host alive with the form open.
            var program = new Thread (() => RunProgram ()) { IsBackground = true };
            program.Start ();
            Form form = null;
            // Polls up to 600 times at 100 ms, about a minute, until a MainForm exists and has a
            // handle, because Invoke below needs a created handle.
            for (int i = 0; i < 600 && (form == null || !form.IsHandleCreated); i++)
            {
                Thread.Sleep (100);
                form = Application.OpenForms.OfType<MainForm> ().FirstOrDefault ();
            }
            Assert.NotNull (form);

            // Fields are set and the click performed on the form's own thread; closing the form
            // afterwards lets the program return, so Join does not hang.
            form.Invoke ((Action) (() =>
            {
                form.Controls["billerId"].Text = "41100000000000005";
                form.Controls["userId"].Text = TestServices.User;
                form.Controls["password"].Text = TestServices.Password;
                form.Controls["operation"].Text = "getprocessprotocollist";
                form.Controls["argument"].Text = prefix;
                ((Button) form.Controls["execute"]).PerformClick ();
                form.Close ();
            }));
            program.Join ();

            Assert.True (File.Exists (Path.Combine (prefix, "p1.xml")));
        }

        [Fact]
        public void YbUploadToB2BThenThePayerListsAndDownloadsItsInvoices()
        {
            const string payer = "41100000000000101";
            var path = TestServices.WriteInvoice (TestServices.NewFolder (), "41100000000000001", "0000000001", payer);

            // yb-upload takes the invoice's base path and writes path + ".log" as "id;status",
            // with 1 for an accepted invoice.
            RunProgram ("yb-upload", TestServices.User, TestServices.Password, path);

            Assert.Equal ("0000000001;1\r\n", File.ReadAllText (path + ".log"));
            // One uploaded invoice is listed twice, once as PDF and once as RGXMLSIG, both with
            // today's date.
            var listed = new[] { $"{Today};0000000001;PDF", $"{Today};0000000001;RGXMLSIG" };
            Assert.Equal (listed, LogOf ("getpayerlist", TestServices.User, TestServices.Password, payer));

            var prefix = TestServices.NewFolder ();
            var log = Path.Combine (prefix, "invoices.log");
            RunProgram ("getallpayerinvoices-trustcheck", TestServices.User, TestServices.Password, payer, log, prefix);
            // Backslashes are turned into slashes so the expected paths match on Windows as well.
            Assert.Equal (new[] { $"{Today};PDF;{prefix}/41100000000000001_0000000001.pdf", $"{Today};RGXMLSIG;{prefix}/41100000000000001_0000000001_sig.xml" },
                File.ReadAllLines (log).Select (x => x.Replace ('\\', '/')));

            // Downloading removed the invoices from the plain list, while the archive list still
            // shows both entries.
            Assert.Empty (LogOf ("getpayerlist", TestServices.User, TestServices.Password, payer));
            Assert.Equal (listed, LogOf ("getpayerlist-archive", TestServices.User, TestServices.Password, payer));
            // The archive download is expected to log an entry of type RGXMLbad.
            RunProgram ("getallpayerinvoices-archive", TestServices.User, TestServices.Password, payer, log, prefix);
            Assert.Contains (";RGXMLbad;", File.ReadAllText (log));

            // An invoice whose PDF alone is refused is logged as failed.
            path = TestServices.WriteInvoice (TestServices.NewFolder (), "41100000000000001", "0000000007", payer);
            // Replacing the PDF with plain text makes the upload refused, so the log ends in 0.
            File.WriteAllText (path + ".pdf", "not a PDF");
            TestServices.ClosingMessageBoxes (() => RunProgram ("yb-upload", TestServices.User, TestServices.Password, path));
            Assert.Equal ("0000000007;0\r\n", File.ReadAllText (path + ".log"));
        }

        [Fact]
        public void YbUploadToPayNetIsAnswered()
        {
            // The upload's result is checked below on the PayNet side rather than through the b2b
            // list commands.
            var path = TestServices.WriteInvoice (TestServices.NewFolder (), "41010000000000001", "0000000003", "41100000000000090");

            RunProgram ("yb-upload", TestServices.User, TestServices.Password, path);

            Assert.Equal ("0000000003;1\r\n", File.ReadAllText (path + ".log"));
            var client = new PayNetTool.PayNetClient (null) { UserName = TestServices.User, Password = TestServices.Password };
            // Every ready shipment is downloaded, decoded with Encoding.Default and parsed, and
            // one of them must carry DocumentID 0000000003.
            Assert.Contains (client.GetReadyList ().ToArray (), id =>
                PayNetTool.PayNetManager.GetShipmentStatus (id, System.Xml.Linq.XDocument.Parse (System.Text.Encoding.Default.GetString (client.Download (id)))).DocumentID == "0000000003");
        }

        [Fact]
        public void UploadThenInvoiceListAndProcessProtocols()
        {
            const string biller = "41100000000000002";
            const string payer = "41100000000000102";
            var path = TestServices.WriteInvoice (TestServices.NewFolder (), biller, "0000000004", payer);

            RunProgram ("upload", TestServices.User, TestServices.Password, biller, path + ".xml", path + ".pdf");

            var current = Directory.GetCurrentDirectory ();
            var folder = TestServices.NewFolder ();
            // getinvoicelist gets no output folder, so its files are expected in the current
            // directory. The finally block restores the directory even when the run throws.
            Directory.SetCurrentDirectory (folder);
            try
            {
                RunProgram ("getinvoicelist", TestServices.User, TestServices.Password, payer);
            }
            finally
            {
                Directory.SetCurrentDirectory (current);
            }
            Assert.Equal (new[] { biller + "_0000000004.pdf", biller + "_0000000004_sig.xml" }, Directory.GetFiles (folder).Select (Path.GetFileName).OrderBy (x => x));

            // Single fails unless exactly one protocol is fetched. The second call must find none,
            // and the archive call must return that same file.
            var protocol = Run ("getprocessprotocollist", TestServices.User, TestServices.Password, biller, "<out>").Single ();
            Assert.Empty (Run ("getprocessprotocollist", TestServices.User, TestServices.Password, biller, "<out>"));
            Assert.Equal (new[] { protocol }, Run ("getprocessprotocollist-archive", TestServices.User, TestServices.Password, biller, "<out>"));
        }

        [Fact]
        public void TicketFilesRunTheRegistrationList()
        {
            const string biller = "41100000000000003";
            Seed (biller, "registrations", "registration1.xml");
            var folder = TestServices.NewFolder ();
            var ticket = Path.Combine (folder, "list.ytticket");
            var prefix = TestServices.NewFolder ();
            // The ticket holds one argument per line, in the same order as a command line.
            File.WriteAllLines (ticket, new[] { "getregistrationlist", TestServices.User, TestServices.Password, biller, prefix });

            RunProgram ("ticket", ticket);

            Assert.True (File.Exists (Path.Combine (prefix, "registration1.xml")));
            Assert.Empty (Run ("getregistrationlist", TestServices.User, TestServices.Password, biller, "<out>"));
            // The archive target folder is created before the second run.
            File.WriteAllLines (ticket, new[] { "getregistrationlist-archive", TestServices.User, TestServices.Password, biller, prefix + "/archive" });
            Directory.CreateDirectory (prefix + "/archive");
            // This time the ticket path is passed alone, without the "ticket" keyword, and is
            // expected to run the same way.
            RunProgram (ticket);
            Assert.True (File.Exists (Path.Combine (prefix, "archive", "registration1.xml")));
        }

        [Fact]
        public void MissingPdfIsReportedAndLoggedAsFailed()
        {
            var path = TestServices.WriteInvoice (TestServices.NewFolder (), "41100000000000004", "0000000005", "41100000000000104", withPdf: false);

            // Message boxes raised during the run are closed, and their texts are returned so the
            // error caption can be asserted.
            var shown = TestServices.ClosingMessageBoxes (() => RunProgram ("yb-upload", TestServices.User, TestServices.Password, path));

            Assert.Contains ("Crésus YellowTool - Erreur avec E-finance", shown);
            Assert.Equal ("0000000005;0\r\n", File.ReadAllText (path + ".log"));
            // The failed upload must leave nothing in the payer's archive list.
            Assert.Empty (LogOf ("getpayerlist-archive", TestServices.User, TestServices.Password, "41100000000000104"));
        }

        [Fact]
        public void UploadLogTakesTheInvoiceIdFromTheFileNameNotTheFolder()
        {
            // The folder name contains an underscore, and the log must still carry the id taken
            // from the file name.
            var folder = Directory.CreateDirectory (Path.Combine (TestServices.NewFolder (), "in_box")).FullName;
            var path = TestServices.WriteInvoice (folder, "41100000000000004", "0000000006", "41100000000000104", withPdf: false);

            TestServices.ClosingMessageBoxes (() => RunProgram ("yb-upload", TestServices.User, TestServices.Password, path));

            Assert.Equal ("0000000006;0\r\n", File.ReadAllText (path + ".log"));
        }
    }
}
